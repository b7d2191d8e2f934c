// Replacement for the publisher SDK's model bindings: the store, billing, sync and game database services,
// and the reward service created up front so that it handles the mystery box and reward signals.
namespace TabTale
{
    public partial class SdkContext
    {
        partial void MapModelBindings()
        {
            injectionBinder.Bind<IStoreManager>().To<StoreManager>().ToSingleton();
            injectionBinder.Bind<IBillingService>().To<BillingService>().ToSingleton();
            injectionBinder.Bind<ISyncService>().To<SyncService>().ToSingleton();
            injectionBinder.Bind<IGameDB>().To<GameDB>().ToSingleton();
            injectionBinder.GetInstance<RewardService>();
        }
    }
}
