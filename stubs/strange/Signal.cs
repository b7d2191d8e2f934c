// Replacement for StrangeIoC's signals: listeners called in the order added, with 0 to 4 parameters.
using System;
using System.Collections.Generic;
using strange.extensions.signal.api;

namespace strange.extensions.signal.api
{
    public interface IBaseSignal
    {
    }
}

namespace strange.extensions.signal.impl
{
    public abstract class BaseSignal<TListener> : IBaseSignal where TListener : Delegate
    {
        private struct Entry
        {
            public TListener callback;
            public bool once;
        }

        private readonly List<Entry> listeners = new List<Entry>();

        public void AddListener(TListener callback)
        {
            Add(callback, false);
        }

        public void AddOnce(TListener callback)
        {
            Add(callback, true);
        }

        public void RemoveListener(TListener callback)
        {
            listeners.RemoveAll(e => e.callback.Equals(callback));
        }

        /// <summary>
        /// StrangeIoC's signals call their regular listeners first and their once-listeners after
        /// them; here both kinds run together in the order they were added.
        /// </summary>
        protected TListener[] TakeListeners()
        {
            TListener[] copy = new TListener[listeners.Count];
            for (int i = 0; i < copy.Length; i++)
            {
                copy[i] = listeners[i].callback;
            }
            listeners.RemoveAll(e => e.once);
            return copy;
        }

        private void Add(TListener callback, bool once)
        {
            if (callback == null || listeners.Exists(e => e.callback.Equals(callback)))
            {
                return;
            }
            listeners.Add(new Entry { callback = callback, once = once });
        }
    }

    public class Signal : BaseSignal<Action>
    {
        public void Dispatch()
        {
            foreach (Action listener in TakeListeners())
            {
                listener();
            }
        }
    }

    public class Signal<T> : BaseSignal<Action<T>>
    {
        public void Dispatch(T type1)
        {
            foreach (Action<T> listener in TakeListeners())
            {
                listener(type1);
            }
        }
    }

    public class Signal<T, U> : BaseSignal<Action<T, U>>
    {
        public void Dispatch(T type1, U type2)
        {
            foreach (Action<T, U> listener in TakeListeners())
            {
                listener(type1, type2);
            }
        }
    }

    public class Signal<T, U, V> : BaseSignal<Action<T, U, V>>
    {
        public void Dispatch(T type1, U type2, V type3)
        {
            foreach (Action<T, U, V> listener in TakeListeners())
            {
                listener(type1, type2, type3);
            }
        }
    }

    public class Signal<T, U, V, W> : BaseSignal<Action<T, U, V, W>>
    {
        public void Dispatch(T type1, U type2, V type3, W type4)
        {
            foreach (Action<T, U, V, W> listener in TakeListeners())
            {
                listener(type1, type2, type3, type4);
            }
        }
    }
}
