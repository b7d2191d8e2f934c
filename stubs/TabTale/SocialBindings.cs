// Replacement for the publisher SDK's context: the bindings of its social, event, ad, analytics and location parts.
using TabTale.Analytics;
using TabTale.Publishing;

namespace TabTale
{
    public partial class SdkContext
    {
        partial void MapSocialBindings()
        {
            injectionBinder.Bind<ISocialNetworkService>().To<LocalSocialNetworkService>().ToSingleton();
            injectionBinder.Bind<ISocialService>().To<SocialService>().ToSingleton();
            injectionBinder.Bind<ISocialSync>().To<SocialSync>().ToSingleton();
            injectionBinder.Bind<IRewardedAds>().To<RewardedAds>().ToSingleton();
            injectionBinder.Bind<ILocationManager>().To<LocationManager>().ToSingleton();
            injectionBinder.Bind<IAnalyticsService>().To<AnalyticsService>().ToSingleton();
            injectionBinder.Bind<ICrashTools>().To<CrashTools>().ToSingleton();

            // The ad stand-ins listen for requests, so they exist before the first one (they need only signals).
            injectionBinder.GetInstance<IRewardedAds>();
            injectionBinder.GetInstance<ILocationManager>();
        }
    }
}
