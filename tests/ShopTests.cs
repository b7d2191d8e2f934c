/*
 * Covers the shop, purchase restore, timed sales, the costume campaign and character selection
 * through the Play helpers. Popups are opened by adding a modal handle to the modality manager and
 * dispatching the started signal the map would send. The popup stack is read back as the last
 * segments of the open paths. Holders installs the map's image holders on the item service and
 * sets soft currency to an exact amount. Sale tests set config start and end times from the real
 * UTC clock and wait in real time for them to pass. Purchases for money end in the failed notice.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;
using static Play;

public class ShopTests
{

    static void Open(string popup)
    {
        // The frame after adding lets the popup instantiate before tests look for it.
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/" + popup, IModalMaskType.Masked), true, true);
        EngineLoop.RunFrames(1);
    }

    static string[] Popups()
    {
        // Names come in open order, bottom first: "Prefabs/Popup/Map/Shop" gives "Shop". The array
        // is empty when nothing is open.
        return ModalityManager.OpenModals.Select(m => m.Handle.Path.Split('/').Last()).ToArray();
    }

    static ModalPopupShop OpenShop(int coins)
    {
        Holders(coins);
        return ShowShop();
    }

    /// <summary>What the map's shop button does.</summary>
    internal static ModalPopupShop ShowShop()
    {
        Open("Shop");
        // Opens on no particular tab. The two frames let the shop build its lists.
        Get<ShopModalStarted>().Dispatch(ModalPopupShop.ShopTabs.NONE, "");
        EngineLoop.RunFrames(2);
        return Play.Find<ModalPopupShop>();
    }

    static void Holders(int coins)
    {
        // The map scene's image holders, which the shop's entries take their pictures from.
        ItemServices items = Get<ItemServices>();
        // The holders start with empty image lists.
        items.mapImagesHolder = new GameObject("MapImagesHolder").AddComponent<MapImagesHolder>();
        items.mapImagesHolder.shopImages = new System.Collections.Generic.List<UnityEngine.UI.Image>();
        items.levelImagesHolder = new GameObject("LevelImagesHolder").AddComponent<LevelImagesHolder>();
        items.levelImagesHolder.levelImages = new System.Collections.Generic.List<UnityEngine.UI.Image>();
        CurrencyStateModel currency = Get<CurrencyStateModel>();
        // Removes the whole current balance, then adds coins, so the balance is exactly coins
        // whatever the saved state held. For example, 120 goes to 0 and then to 1000.
        currency.DecreaseCurrency(Currency.SOFT, currency.GetCurrencyAmount(Currency.SOFT));
        currency.IncreaseCurrency(Currency.SOFT, coins);
    }

    static string Notice(string result)
    {
        // The text is read before OK is pressed, because OK closes the notice. The half-second
        // wait lets it finish closing before the next Find or Popups call.
        string text = Play.Find<ModalBuyNotificationPopup>().buyStatus.text;
        Play.Call("ModalBuyNotificationPopup", "OnClickHandlerOkButton");
        Play.Wait(0.5f);
        // The result names a localization key: "Success" becomes shopNotificationSuccess.
        Assert.Equal(GameLocalization.Get("shopNotification" + result), text);
        return text;
    }

    [Fact]
    public void ShopSwitchesTabsSellsForCoinsRefusesTooFewAndUnpaidMoneyAndOpensABoughtMysteryBox()
    {
        MapTests.ToMap(1, 1, 1);
        CurrencyStateModel currency = Get<CurrencyStateModel>();
        // Adds 250 coins on top of the saved balance.
        currency.IncreaseCurrency(Currency.SOFT, 250);
        Play.Call("MapUI", "OnClickHandlerShop");
        EngineLoop.RunFrames(1);
        ModalPopupShop shop = Play.Find<ModalPopupShop>();
        InventoryStateModel inventory = Get<InventoryStateModel>();
        Assert.True(shop.contentUpgrades.gameObject.activeSelf);
        Play.Call("ModalPopupShop", "OnClickHandlerStore");
        Assert.True(shop.contentStore.gameObject.activeSelf);
        Assert.False(shop.contentUpgrades.gameObject.activeSelf);
        Assert.Equal("$1.99", shop.contentStore.Find("StackOfCoins").GetComponent<ShopListItem>().priceLabel.text);
        Play.Call("ModalPopupShop", "OnClickHandlerUpgrades");

        Play.Call("ModalPopupShop", "OnClickHandlerBuyInStore", "SummonTom", "SummonTom", "false");
        // The assertion expects SummonTom to cost 200 coins: 250 - 200 = 50, and the shop's coin
        // label follows the balance.
        Assert.Equal(50, currency.GetCurrencyAmount(Currency.SOFT));
        Assert.Equal(1, inventory.GetQuantity("SummonTom"));
        Assert.Equal("50", shop.softCurrency.text);
        Notice("Success");

        // With 50 coins the box is refused, no coins are taken, and the shop stays on the store
        // tab.
        Play.Call("ModalPopupShop", "OnClickHandlerBuyInStore", "MysteryBox", "MysteryBox", "false");
        Notice("InsufficientCurrency");
        Assert.Equal(50, currency.GetCurrencyAmount(Currency.SOFT));
        Assert.True(shop.contentStore.gameObject.activeSelf);

        Play.Call("ModalPopupShop", "OnClickHandlerBuyInStore", "StackOfCoins", "StackOfCoins", "false");
        // A money purchase that billing does not complete shows the failed notice and leaves the
        // coins alone.
        Notice("InAppPurchaseFailed");
        Assert.Equal(50, currency.GetCurrencyAmount(Currency.SOFT));
        // The purchase promotion runs and no costume is owned: the upgrades list its costume pack, for money.
        Play.Call("ModalPopupShop", "OnClickHandlerUpgrades");
        ShopListItem pack = shop.contentUpgradesCostumes.GetComponentInChildren<ShopListItem>();
        Assert.Equal("PromotionCostumeAvalanche", pack.name);
        // Invokes the button's click as a tap would.
        pack.buyButton.onClick.Invoke();
        EngineLoop.RunFrames(1);
        Notice("InAppPurchaseFailed");

        // Raises the balance to 300, so the box can be bought.
        currency.IncreaseCurrency(Currency.SOFT, 250);
        Play.Call("ModalPopupShop", "OnClickHandlerBuyInStore", "MysteryBox", "MysteryBox", "false");
        // A bought box is not kept in the inventory; it opens its reward view on top of the shop.
        Assert.Equal(0, inventory.GetQuantity("MysteryBox"));
        // After the box's price, the balance stays at least 50.
        Assert.True(currency.GetCurrencyAmount(Currency.SOFT) >= 50);
        Assert.Equal(new[] { "Shop", "MysteryBoxRewardView" }, Popups());
        // A tap opens the box on the map's coins picture and shows its prize.
        Play.Call("ModalMysteryBoxRewardView", "OnDiplayTapClicked");
        Play.Wait(3f);
        // The prize reads as a number followed by "Coins".
        Assert.Matches("^[0-9]+ Coins$", Play.Find<ModalMysteryBoxRewardView>().prizeAmount.text);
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
        // The listener closes the popup when the restore ends, as the map does.
        billing.purchasesRestoredSignal.AddListener(done => { restored = done; Get<RestoringPurchasesCloseModal>().Dispatch(); });
        billing.RestorePurchases();
        EngineLoop.RunFrames(1);
        // Assert.False on a bool? fails on null, so this proves the signal fired, and that it
        // reported nothing restored.
        Assert.False(restored);
        // The close signal removed the restoring popup.
        Assert.Empty(Popups());
    }

    static GameObject MapSales(string startKey, string endKey, int level)
    {
        GeneralParameterConfigModel parameters = Get<GeneralParameterConfigModel>();
        // The period started a day ago and ends three seconds from now, in the sortable "s"
        // format.
        parameters.GetConfig(startKey).value = System.DateTime.UtcNow.AddDays(-1).ToString("s");
        parameters.GetConfig(endKey).value = System.DateTime.UtcNow.AddSeconds(3).ToString("s");
        GameObject sales = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Map/Sales"));
        // What the map does once it knows the current level.
        sales.GetComponent<PromotingPurchasingManager>().ManagePromotionButtons(level);
        sales.GetComponentInChildren<ChristmasCostumesPopUpManager>().ManageChristmasButton(level);
        // The two frames let the buttons and their timers update.
        EngineLoop.RunFrames(2);
        return sales;
    }

    static void Expire()
    {
        // The periods run on the machine's clock.
        System.Threading.Thread.Sleep(3100);
        Play.Wait(1.5f);
    }

    [Fact]
    public void SaleOpensFromItsLevelShowsItsButtonsCountdownMeetsUnpaidBillingAndExpires()
    {
        Play.Boot();
        GameObject sales = MapSales("PromotingPurchaseStartTime", "PromotingPurchaseEndTime", 5);
        PromotingPurchasingManager manager = sales.GetComponent<PromotingPurchasingManager>();
        Assert.True(manager.starterPackButton.activeSelf);
        Assert.True(manager.costumesButton.activeSelf);
        Assert.False(manager.superDiscountButton.activeSelf);
        // The end is at most three seconds away, so the countdown shows between 0:00:00 and
        // 0:00:03.
        Assert.Matches("^0:00:0[0-3]$", manager.starterPackButton.GetComponentInChildren<PromotionPopupTimerView>().timerCounter.text);

        // At level 4 the panel does not open; at level 5 it does.
        Get<ShowPromotingPurchesPanel>().Dispatch(4);
        Assert.Empty(Popups());
        Get<ShowPromotingPurchesPanel>().Dispatch(5);
        ModalPopupPromotingPurches popup = Play.Find<ModalPopupPromotingPurches>();
        Assert.True(popup.supersizedPanel.activeSelf);
        Assert.Equal("$2.99", popup.supersizedPriceText.text);
        Play.Call("ModalPopupPromotingPurches", "OnClickBuySupersizedPack");
        Notice("InAppPurchaseFailed");
        Assert.Equal(new[] { "PromotingPurchasingPanel" }, Popups());

        Expire();
        Assert.False(manager.starterPackButton.activeSelf);
        // After expiry the button hides and the open panel's timer reads "Expired!".
        Assert.Equal("Expired!", popup.GetComponentInChildren<PromotionPopupTimerView>().timerCounter.text);
        Play.Call("ModalPopupPromotingPurches", "OnClickClose");
        Play.Wait(0.5f);
        Assert.Empty(Popups());
    }

    [Fact]
    public void CampaignButtonAndPopupShowWhileItRunsThroughItsManagerUntilItEnds()
    {
        Play.Boot();
        GameObject sales = MapSales("CampaignStartDataTime", "CampaignEndDataTime", 5);
        ChristmasCostumesPopUpManager campaign = sales.GetComponentInChildren<ChristmasCostumesPopUpManager>();
        Assert.True(campaign.christmasButton.activeSelf);
        Assert.Matches("^0:00:0[0-3]$", campaign.christmasButton.GetComponentInChildren<CampaignPopupTimerView>().timerCounter.text);

        // What the map dispatches while the campaign runs.
        Get<ShowChristmasCostumesPopUp>().Dispatch();
        EngineLoop.RunFrames(1);
        ModalPopupChristmasCostumes popup = Play.Find<ModalPopupChristmasCostumes>();
        // The animator has left the Hidden state, so the popup is showing.
        Assert.False(popup.anim.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
        Assert.Equal(GameLocalization.Get("christmasNewCostumes"), popup.newCostumes.text);
        Play.Call("ModalPopupChristmasCostumes", "OnClickHandlerClose");
        Play.Wait(0.5f);
        Assert.Empty(Popups());

        // The manager's button reopens the same popup.
        Play.Call("ChristmasCostumesPopUpManager", "OnClickHandlerOpenChristmasPopUp");
        Assert.Equal(new[] { "ChristmasPopUpPanel" }, Popups());
        Expire();
        Assert.False(campaign.christmasButton.activeSelf);
        Assert.Equal("Expired!", Play.Find<ModalPopupChristmasCostumes>().GetComponentInChildren<CampaignPopupTimerView>().timerCounter.text);
    }

    [Fact]
    public void CostumeBoughtWithCoinsIsWornAndItsOutfitAppliesInTheNextLevel()
    {
        Play.Boot();
        Holders(1000);
        InventoryStateModel inventory = Get<InventoryStateModel>();
        // What the map's character button does.
        Open("CharacterSelectionPopup");
        Get<CharacterSelectionModalStarted>().Dispatch();
        EngineLoop.RunFrames(2);
        ModalPopupCharacterSelection popup = Play.Find<ModalPopupCharacterSelection>();
        // The sale runs (GeneralParameterConfigData): its costume pack leads the list.
        Assert.Equal(new[] { "PromotionCostumeAvalanche", "CostumeClassic", "CostumeChef", "CostumeWizard", "CostumeKing" }, popup.charactersContent.GetChildren().Select(c => c.name));
        Assert.True(inventory.ItemInUse("CostumeClassic"));
        Assert.False(popup.buyPartStandardBuy.activeSelf);
        popup.charactersContent.Find("CostumeWizard").GetComponent<ItemCharacter>().OnClickHandlerCharacterSelect();
        Assert.True(popup.buyPartStandardBuy.activeSelf);
        // Selecting a costume shows its price: 50 for the wizard and 1000 for the chef, formatted
        // with N0 in the current culture.
        Assert.Equal("50", popup.priceStandard.text);
        popup.charactersContent.Find("CostumeChef").GetComponent<ItemCharacter>().OnClickHandlerCharacterSelect();
        Assert.Equal(1000.ToString("N0"), popup.priceStandard.text);
        Assert.Equal("Chef", popup.title.text);

        Play.Call("ModalPopupCharacterSelection", "OnclickHandlerBuy");
        Notice("Success");
        // Exactly 1000 coins buy the chef, leaving 0, and the chef costume replaces the classic
        // one as worn.
        Assert.Equal(0, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.True(inventory.ItemInUse("CostumeChef"));
        Assert.False(inventory.ItemInUse("CostumeClassic"));
        // How the next level reads the worn outfit.
        OutfitService outfits = Get<OutfitService>();
        Assert.Equal("ChefOutfit", outfits.GetActiveOutfit().id);
        // The worn outfit changes the game time the level reads.
        Assert.Equal(10, outfits.GetModedGameTime());
        Play.Call("ModalPopupCharacterSelection", "OnClickHandlerClose");
        // Close empties the stack without any wait.
        Assert.Empty(Popups());
    }
}
