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

    static ModalPopupShop OpenShop(int coins)
    {
        // The map scene's image holders, which the shop's entries take their pictures from.
        ItemServices items = Get<ItemServices>();
        items.mapImagesHolder = new GameObject("MapImagesHolder").AddComponent<MapImagesHolder>();
        items.mapImagesHolder.shopImages = new System.Collections.Generic.List<UnityEngine.UI.Image>();
        items.levelImagesHolder = new GameObject("LevelImagesHolder").AddComponent<LevelImagesHolder>();
        items.levelImagesHolder.levelImages = new System.Collections.Generic.List<UnityEngine.UI.Image>();
        CurrencyStateModel currency = Get<CurrencyStateModel>();
        currency.DecreaseCurrency(Currency.SOFT, currency.GetCurrencyAmount(Currency.SOFT));
        currency.IncreaseCurrency(Currency.SOFT, coins);
        // What the map's shop button does.
        Open("Shop");
        Get<ShopModalStarted>().Dispatch(ModalPopupShop.ShopTabs.NONE, "");
        EngineLoop.RunFrames(2);
        return Play.Find<ModalPopupShop>();
    }

    static string Notice(string result)
    {
        string text = Play.Find<ModalBuyNotificationPopup>().buyStatus.text;
        Play.Call("ModalBuyNotificationPopup", "OnClickHandlerOkButton");
        Play.Wait(0.5f);
        Assert.Equal(GameLocalization.Get("shopNotification" + result), text);
        return text;
    }

    [Fact]
    public void ShopSwitchesTabsSellsForCoinsRefusesTooFewAndUnpaidMoneyAndOpensABoughtMysteryBox()
    {
        Play.Boot();
        ModalPopupShop shop = OpenShop(250);
        CurrencyStateModel currency = Get<CurrencyStateModel>();
        InventoryStateModel inventory = Get<InventoryStateModel>();
        Assert.True(shop.contentUpgrades.gameObject.activeSelf);
        Play.Call("ModalPopupShop", "OnClickHandlerStore");
        Assert.True(shop.contentStore.gameObject.activeSelf);
        Assert.False(shop.contentUpgrades.gameObject.activeSelf);
        Assert.Equal("$1.99", shop.contentStore.Find("StackOfCoins").GetComponent<ShopListItem>().priceLabel.text);
        Play.Call("ModalPopupShop", "OnClickHandlerUpgrades");

        Play.Call("ModalPopupShop", "OnClickHandlerBuyInStore", "SummonTom", "SummonTom", "false");
        Assert.Equal(50, currency.GetCurrencyAmount(Currency.SOFT));
        Assert.Equal(1, inventory.GetQuantity("SummonTom"));
        Assert.Equal("50", shop.softCurrency.text);
        Notice("Success");

        Play.Call("ModalPopupShop", "OnClickHandlerBuyInStore", "MysteryBox", "MysteryBox", "false");
        Notice("InsufficientCurrency");
        Assert.Equal(50, currency.GetCurrencyAmount(Currency.SOFT));
        Assert.True(shop.contentStore.gameObject.activeSelf);

        Play.Call("ModalPopupShop", "OnClickHandlerBuyInStore", "StackOfCoins", "StackOfCoins", "false");
        Notice("InAppPurchaseFailed");
        Assert.Equal(50, currency.GetCurrencyAmount(Currency.SOFT));

        currency.IncreaseCurrency(Currency.SOFT, 250);
        Play.Call("ModalPopupShop", "OnClickHandlerBuyInStore", "MysteryBox", "MysteryBox", "false");
        Assert.Equal(0, inventory.GetQuantity("MysteryBox"));
        Assert.True(currency.GetCurrencyAmount(Currency.SOFT) >= 50);
        Assert.Equal(new[] { "Shop", "MysteryBoxRewardView" }, Popups());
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
