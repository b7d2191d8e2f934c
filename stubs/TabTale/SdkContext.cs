// Replacement for the publisher SDK's context: maps the SDK's bindings (views, models, social parts, each in a
// partial method of its own file); the game's context derives from it.
using strange.extensions.context.impl;
using UnityEngine;

namespace TabTale
{
    public partial class SdkContext : MVCSContext
    {
        public SdkContext(ContextView view) : base(view)
        {
        }

        protected override void mapBindings()
        {
            base.mapBindings();
            MapViewBindings();
            MapModelBindings();
            MapSocialBindings();
        }

        partial void MapViewBindings();

        partial void MapModelBindings();

        partial void MapSocialBindings();

        partial void MapViewBindings()
        {
            injectionBinder.Bind<IModalityManager>().To<ModalityManager>().ToSingleton();
            injectionBinder.Bind<IBackButtonService>().ToValue(CreateServiceObject<BackButtonService>());
            injectionBinder.Bind<IRoutineRunner>().ToValue(CreateServiceObject<RoutineRunner>());
            injectionBinder.Bind<IRateUsService>().To<RateUsService>().ToSingleton();
        }

        /// <summary>A MonoBehaviour service on a hidden object of its own, kept across scene loads.</summary>
        private static T CreateServiceObject<T>() where T : Component
        {
            GameObject serviceObject = new GameObject(typeof(T).Name);
            serviceObject.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(serviceObject);
            return serviceObject.AddComponent<T>();
        }
    }
}
