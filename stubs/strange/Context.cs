// Replacement for StrangeIoC's contexts: a context owns an injection binder, maps its bindings and launches.
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using UnityEngine;

namespace strange.extensions.context.api
{
    public interface IContext
    {
        IContext Start();
        void Launch();
        void OnRemove();
    }
}

namespace strange.extensions.context.impl
{
    public class Context : IContext
    {
        public static Context firstContext;

        public Context()
        {
            injectionBinder = new InjectionBinder();
            if (firstContext == null)
            {
                firstContext = this;
            }
        }

        public Context(ContextView view) : this()
        {
            contextView = view;
            view.context = this;
            Start();
        }

        public ContextView contextView { get; private set; }
        public IInjectionBinder injectionBinder { get; set; }

        public virtual IContext Start()
        {
            mapBindings();
            Launch();
            return this;
        }

        public virtual void Launch()
        {
        }

        public virtual void OnRemove()
        {
            if (firstContext == this)
            {
                firstContext = null;
            }
        }

        protected virtual void mapBindings()
        {
        }
    }

    /// <summary>
    /// StrangeIoC's MVCSContext adds its own core bindings, such as the command, mediation and
    /// event-dispatch binders, while starting. This one adds nothing to Context, so only the
    /// bindings that subclasses map exist.
    /// </summary>
    public class MVCSContext : Context
    {
        public MVCSContext()
        {
        }

        public MVCSContext(ContextView view) : base(view)
        {
        }
    }

    public class ContextView : MonoBehaviour
    {
        public IContext context { get; set; }

        protected virtual void OnDestroy()
        {
            if (context != null)
            {
                context.OnRemove();
            }
        }
    }
}
