// Replacement for StrangeIoC's View: a MonoBehaviour that injects itself on Awake through the first context's binder.
using strange.extensions.context.impl;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class View : MonoBehaviour
    {
        protected virtual void Awake()
        {
            if (Context.firstContext != null)
            {
                Context.firstContext.injectionBinder.injector.Inject(this);
            }
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
