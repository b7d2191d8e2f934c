using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

public class ShopTests
{
    static T Get<T>()
    {
        return strange.extensions.context.impl.Context.firstContext.injectionBinder.GetInstance<T>();
    }

    static void Open(string popup)
    {
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/" + popup, IModalMaskType.Masked), true, true);
        EngineLoop.RunFrames(1);
    }

    static string[] Popups()
    {
        return ModalityManager.OpenModals.Select(m => m.Handle.Path.Split('/').Last()).ToArray();
    }

    [Fact]
    public void RestoringPurchasesShowsItsPopupFindsNothingAndCloses()
    {
        Play.Boot();
        IBillingService billing = Get<IBillingService>();
        bool? restored = null;
        // What the map's RestorePurchase does: the popup, then the restore, whose end closes it.
        Open("RestoringPurchasesPopup");
        Assert.Equal(GameLocalization.Get("restoringPurchasesPopupTitle"), Play.Find<ModalPopupRestoringPurchases>().title.text);
        billing.purchasesRestoredSignal.AddListener(done => { restored = done; Get<RestoringPurchasesCloseModal>().Dispatch(); });
        billing.RestorePurchases();
        EngineLoop.RunFrames(1);
        Assert.False(restored);
        Assert.Empty(Popups());
    }
}
