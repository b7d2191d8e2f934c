// Replacement for the publisher SDK's back-button service: watches the device's back key (Escape) each frame
// and offers the press to its listeners, the last added first, until one reports it handled.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public interface IBackButtonListener
    {
        /// <summary>True when the press was handled, so no listener under this one gets it.</summary>
        bool HandleBackButtonPress();
    }

    public interface IBackButtonService
    {
        void AddListener(IBackButtonListener listener);
        void RemoveListener(IBackButtonListener listener);
    }

    /// <summary>Lives on a hidden object kept across scene loads (see SdkContext).</summary>
    public class BackButtonService : MonoBehaviour, IBackButtonService
    {
        private readonly List<IBackButtonListener> listeners = new List<IBackButtonListener>();

        public void AddListener(IBackButtonListener listener)
        {
            RemoveListener(listener);
            listeners.Add(listener);
        }

        public void RemoveListener(IBackButtonListener listener)
        {
            listeners.RemoveAll(l => ReferenceEquals(l, listener));
        }

        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape))
            {
                return;
            }
            IBackButtonListener[] current = listeners.ToArray();
            for (int i = current.Length - 1; i >= 0; i--)
            {
                if (listeners.Contains(current[i]) && current[i].HandleBackButtonPress())
                {
                    return;
                }
            }
        }
    }
}
