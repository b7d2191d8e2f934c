// Replacement for the publisher SDK's view bases: MainView, GameView and BaseModalView (injected in Awake,
// listeners added once right after injection and removed when the view is destroyed).
using strange.extensions.mediation.impl;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// Base of the SDK's views. Awake injects the view, then calls OnRegister and AddListeners, so a signal
    /// dispatched right after the view is created (e.g. a popup's "modal started") is heard; OnDestroy calls
    /// RemoveListeners.
    /// </summary>
    public class MainView : View
    {
        protected override void Awake()
        {
            base.Awake();
            OnRegister();
            AddListeners();
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected override void OnDestroy()
        {
            RemoveListeners();
            base.OnDestroy();
        }

        protected virtual void OnRegister()
        {
        }

        protected virtual void AddListeners()
        {
        }

        protected virtual void RemoveListeners()
        {
        }
    }

    /// <summary>A game view: a MainView of the game's scenes and popups.</summary>
    public class GameView : MainView
    {
    }

    /// <summary>
    /// Base of the popups' views. While enabled, a view that is an IBackButtonListener is a listener of the
    /// back-button service, so the popup on top gets the back key first.
    /// </summary>
    public class BaseModalView : MainView
    {
        private static readonly CoreLogger sharedLogger = new CoreLogger();

        [Inject]
        public IBackButtonService backButtonService { get; set; }

        protected CoreLogger logger
        {
            get { return sharedLogger; }
        }

        protected string Tag
        {
            get { return GetType().Name; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            IBackButtonListener listener = this as IBackButtonListener;
            if (listener != null && backButtonService != null)
            {
                backButtonService.AddListener(listener);
            }
        }

        protected override void OnDisable()
        {
            IBackButtonListener listener = this as IBackButtonListener;
            if (listener != null && backButtonService != null)
            {
                backButtonService.RemoveListener(listener);
            }
            base.OnDisable();
        }
    }

    /// <summary>The SDK's logger: tagged messages to the log.</summary>
    public class CoreLogger
    {
        public void LogError(string tag, object message)
        {
            Debug.LogError(tag + ": " + message);
        }
    }
}
