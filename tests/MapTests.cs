/*
 * Checks the level map and what opens from it: stations with their stars, scrolling, the pre-level
 * popup, lives and refills, gift boxes, map tutorials, the daily video, the daily reward, the
 * return from a level, and the map's buttons and log-in. ToMap passes an optional callback to
 * Play.Boot; the callbacks here write saved-state files into the folder they receive. It then
 * writes star progress for the first levels, answers the start-up prompts through PlayerPrefs,
 * loads the Map through the starting loader and closes the campaign popup. Tests then call
 * handlers by name, dispatch signals and read open popups from ModalityManager.OpenModals.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;
using static Play;

public class MapTests
{

    // Reaches the map as tap-to-play does once level 1 has a star; stars[i] = stars on level i + 1.
    internal static MapUI ToMap(params int[] stars)
    {
        return ToMap(null, stars);
    }

    internal static MapUI ToMap(System.Action<string> before, params int[] stars)
    {
        // LevelLoader.levelName is static and is set by the return-from-level test, so it is
        // cleared here to make each map start a plain one.
        LevelLoader.levelName = string.Empty;
        Play.Boot(before);
        LevelStateModel levels = Get<LevelStateModel>();
        for (int i = 0; i < stars.Length; i++)
        {
            LevelStateData level = levels.GetLevel((i + 1).ToString());
            // Each star count is stored as a LEVEL_STARS progress entry on level i + 1 and saved
            // back, so that ToMap(3, 1) gives level 1 three stars and level 2 one.
            level.progress.Add(new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), stars[i]));
            levels.SetLevel(level);
        }
        PlayerPrefs.SetInt("isAgePromptAnswered", 1);
        PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
        // The log-in permission popup (after level 3) was answered before.
        PlayerPrefs.SetInt("popUpDisplayed", 1);
        Play.Wait(2f);
        // The map loads through the same handler that tap-to-play uses, with "Map" as its target.
        Play.Call("StartingLoader", "OnClickHandlerLoadLevel", "Map");
        Play.Wait(2f);
        // The Christmas campaign runs (GeneralParameterConfigData): its popup opens on every start of the map.
        Play.Call("ModalPopupChristmasCostumes", "OnClickHandlerClose");
        Play.Wait(0.5f);
        return Play.Find<MapUI>();
    }

    private static LevelStation[] Stations()
    {
        // Stations are collected hill by hill, in the hills' order, so index i is level i + 1.
        return Play.Find<MapUI>().instancedHills.SelectMany(hill => hill.GetComponent<MapPrefabElement>().levels).ToArray();
    }

    [Fact]
    public void MapShowsAStationPerLevelWithItsStarsAndMarksTheCurrentOne()
    {
        // With stars on levels 1 and 2, level 3 is the current level and level 4 is the first
        // locked one.
        MapUI map = ToMap(3, 1);
        Assert.Equal("Map", Play.Scene);
        LevelStation[] stations = Stations();
        // The map holds 200 stations, labelled "1" to "200" in order.
        Assert.Equal(Enumerable.Range(1, 200).Select(n => n.ToString()), stations.Select(s => s.buttonText.text));
        Assert.Equal(new[] { map.starOn, map.starOn, map.starOn }, new[] { stations[0].star1.sprite, stations[0].star2.sprite, stations[0].star3.sprite });
        Assert.True(stations[0].threeStarLights.activeSelf);
        Assert.Equal(new[] { map.starOn, map.starOff }, new[] { stations[1].star1.sprite, stations[1].star2.sprite });
        Assert.Equal(map.vanquishedLevelSprite, stations[1].button.image.sprite);
        Assert.Equal(map.currentLevelSprite, stations[2].button.image.sprite);
        Assert.True(stations[2].button.interactable);
        Assert.Equal(map.disabledLevelSprite, stations[3].button.image.sprite);
        Assert.False(stations[3].button.interactable);
        // The current station shows no star row, and the map's marker sits at an offset of (0.4,
        // -0.3) from it.
        Assert.False(stations[2].stars.activeSelf);
        Assert.True(Vector3.Distance(stations[2].transform.position + new Vector3(0.4f, -0.3f, 0), map.garfiled.transform.position) < 0.01f);
        // Early in the map the scroll rests at the bottom, at 0.
        Assert.Equal(0f, map.scrollRect.verticalNormalizedPosition, 3);
    }

    [Fact]
    public void MapScrollsToTheTopForItsLastFiveLevels()
    {
        // With 196 starred levels, level 197 is current, one of the last five, so the map scrolls
        // fully to the top.
        MapUI map = ToMap(Enumerable.Repeat(1, 196).ToArray());
        Assert.Equal(1f, map.scrollRect.verticalNormalizedPosition, 3);
        // Only nearby hills stay active: the first is hidden while the fiftieth is shown.
        Assert.False(map.instancedHills[0].activeSelf);
        Assert.True(map.instancedHills[49].activeSelf);
    }

    [Fact]
    public void TappingAStationOpensItsPreLevelPopupAndPlayStartsThatLevel()
    {
        ToMap(3, 1);
        // Stations()[1] is level 2, which has one star.
        Stations()[1].OnClickHandlerShowPreLevelPopup();
        Play.Wait(0.5f);
        ModalPopupPreLevel popup = Play.Find<ModalPopupPreLevel>();
        // The title is compared with its trailing space.
        Assert.Equal("Level 2 ", popup.title.text);
        Assert.Equal(new[] { popup.starOn, popup.starOff, popup.starOff }, new[] { popup.star1.sprite, popup.star2.sprite, popup.star3.sprite });
        Assert.Equal("Eat 4 meals", popup.goalScore.text);
        Assert.Equal(GameLocalization.Get("objectivesAngerManagement"), popup.objective1Text.text);
        Assert.True(popup.startButton.interactable);

        Play.Call("ModalPopupPreLevel", "OnClickHandlerStart");
        Play.Wait(2f);
        Assert.Equal("Game", Play.Scene);
        // Start puts level "2" into the match model and loads the Game scene.
        Assert.Equal("2", Get<MatchStateModel>().GetLevel());
    }

    [Theory]
    [InlineData(3, "OutOfLivesPopup")]
    [InlineData(1, "PreLevelPopup")]
    public void WithNoLivesAStationFromTheEnergyLevelOnOpensOutOfLives(int starredLevels, string popup)
    {
        ToMap(Enumerable.Repeat(1, starredLevels).ToArray());
        // Using 5 lives empties them before the current station is tapped.
        Get<EnergySystemService>().ConsumeEnergy(5);
        // Index starredLevels is the current level. After 3 starred levels, level 4 needs a life
        // and opens OutOfLives; after 1, level 2 still opens the pre-level popup.
        Stations()[starredLevels].OnClickHandlerShowPreLevelPopup();
        Assert.EndsWith(popup, ModalityManager.OpenModals.Single().Handle.Path);
    }

    [Fact]
    public void OutOfLivesCountsDownALifeComesBackOnTimeAndCoinsRefillTheRest()
    {
        // No lives left, the last one lost almost 30 minutes (EnergyChargeSeconds) ago.
        string saved = "{\"amount\":0,\"chargeStart\":\"" + System.DateTime.Now.AddSeconds(-1799).ToString("o") + "\"}";
        // The energy state is written before boot, so the map starts with 0 lives and a charge
        // 1799 s old.
        MapUI map = ToMap(folder => System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "EnergyState.json"), saved), 1, 1);
        EnergyCounterExtendedView counter = Play.Find<EnergyCounterExtendedView>();
        Assert.Equal("0", counter.energyText.text);
        Play.Call("EnergyCounterExtendedView", "OnClick");
        ModalPopupOutOfLives popup = Play.Find<ModalPopupOutOfLives>();
        // With one second of the charge left, the timer shows 00:00.
        Assert.Equal("00:00", popup.timerCounter.text);

        // The charge is timed against DateTime.Now, so the test sleeps 1.1 s of real time rather
        // than only advancing frames.
        System.Threading.Thread.Sleep(1100);
        Play.Wait(0.1f);
        Assert.Equal("1", counter.energyText.text);
        // The new life arrives, and the timer starts the next charge from 29:5x.
        Assert.StartsWith("29:5", popup.timerCounter.text);

        // The refill fills lives to 5 and takes its price from SOFT: 600 − 500 leaves 100.
        Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 600);
        Play.Call("ModalPopupOutOfLives", "OnClickHandlerRefillEnergyForHardCurrency");
        Assert.Equal("5", counter.energyText.text);
        Assert.Equal(100, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
    }

    [Fact]
    public void GetMoreLivesWithoutCoinsMeetsTheUnpaidBillingAndChangesNothing()
    {
        ToMap(1, 1);
        // One life is spent, leaving 4, and the popup offers a new life.
        Get<EnergySystemService>().ConsumeEnergy(1);
        Play.Call("EnergyCounterExtendedView", "OnClick");
        Assert.Equal(GameLocalization.Get("getMoreLivesNewLife"), Play.Find<ModalPopupGetMoreLives>().timerText.text);
        // With no coins, the refill ends in the purchase-failed notice, and the lives and coins
        // stay as they were.
        Play.Call("ModalPopupGetMoreLives", "OnClickHandlerRefillEnergyForHardCurrency");
        Play.Wait(0.5f);
        Assert.Equal(GameLocalization.Get("shopNotificationInAppPurchaseFailed"), Play.Find<ModalBuyNotificationPopup>().buyStatus.text);
        Assert.Equal(4, Get<EnergySystemService>().EnergyAmount);
        Assert.Equal(0, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void LivesFullNoticeShowsOnReturnOnlyIfTheyFilledWhileAway(bool spentBeforeLeaving, int notices)
    {
        ToMap(1, 1);
        if (spentBeforeLeaving)
        {
            Get<EnergySystemService>().ConsumeEnergy(1);
        }
        // A life is charged while the app is out of focus. The notice shows on return only if that
        // charge filled the lives from 4 back to 5.
        EngineLoop.Focus(false);
        Get<EnergySystemService>().ChargeEnergy(1);
        EngineLoop.Focus(true);
        // With no life spent, the lives were already full, so no notice opens.
        Assert.Equal(notices, Object.FindObjectsOfType<ModalPopupEnergyRestored>().Length);
    }

    [Theory]
    [InlineData(false, 0)]
    [InlineData(true, 1)]
    public void OpeningALevelsGiftBoxThroughTheUnlockPopupGrantsItsItem(bool tapTheStation, int preLevelPopups)
    {
        ToMap(1, 1);
        // With stars on levels 1 and 2, level 3 (index 2) is current, and its gift box can be
        // tapped.
        LevelStation station = Stations()[2];
        Assert.True(station.unlockGiftBox.GetComponent<UnityEngine.UI.Button>().interactable);
        // Both routes, tapping the station or tapping the box, must lead to the unlock popup.
        if (tapTheStation)
        {
            Play.Call("LevelStation@Level3#1", "OnClickHandlerShowPreLevelPopup");
        }
        else
        {
            EngineLoop.Tap("Level3/GiftBoxSpawnPoint/UnlockGiftBox(Clone)");
        }
        ModalUnlockPopup popup = Play.Find<ModalUnlockPopup>();
        // The pauses let the popup finish appearing before the first tap and reveal its item
        // before the text is read.
        Play.Wait(0.7f);
        Play.Call("ModalUnlockPopup", "OnTapHandler");
        Play.Wait(1.7f);
        Assert.Equal("NEW BOOST!", popup.topTitle.text);
        Assert.Equal("Tom Token", popup.descTitle.text);
        Play.Call("ModalUnlockPopup", "OnTapHandler");
        Play.Wait(0.5f);
        Assert.Null(Play.Find<ModalUnlockPopup>());
        Assert.False(station.unlockGiftBox.activeSelf);
        Assert.True(Get<MapStateModel>().ItemIsUnlocked("SummonTom"));
        // The gift unlocks SummonTom and grants 3 tokens.
        Assert.Equal(3, Get<ItemServices>().GetQuantityForItem("SummonTom"));
        // The pre-level popup is still open behind the unlock popup only when the station itself
        // was tapped.
        Assert.Equal(preLevelPopups, Object.FindObjectsOfType<ModalPopupPreLevel>().Length);
        // The shop lists the unlocked group once.
        ShopListItem tomToken = Assert.Single(ShopTests.ShowShop().contentUpgrades.GetComponentsInChildren<ShopListItem>(true), item => item.name == "SummonTom");
        Assert.True(tomToken.buyButton.interactable);
    }

    [Theory]
    [InlineData(2, "tutorialMapLives", "LivesOnMapTutorialPosHolder")]
    [InlineData(3, "tutorialMapShopOpen", "CenterPointTutorialPosHolder")]
    [InlineData(7, "tutorialMapUpgrade", "CenterPointTutorialPosHolder")]
    public void MapTutorialsShowTheirMessageWithTomsHeadAtTheirLevels(int starredLevels, string message, string holder)
    {
        // Each tutorial belongs to a number of starred levels: 2, 3 and 7 give the lives, shop and
        // upgrade messages, each with Tom's head at its own position holder.
        TutorialMapUI tutorial = ToMap(Enumerable.Repeat(1, starredLevels).ToArray()).tutorialMap;
        Play.Wait(0.5f);
        Assert.Equal(GameLocalization.Get(message), tutorial.baloonText.text);
        Assert.True(tutorial.tutorialDarkOverlay.activeSelf);
        Assert.True(tutorial.TutorialTomAnimator.GetCurrentAnimatorStateInfo(0).IsName("Talking"));
        Assert.Equal(tutorial.transform.Find(holder).position, tutorial.headAndBaloon.position);
        Play.Call("TutorialMapUI", "OnClickHandlerRemovePopup");
        Assert.False(tutorial.tutorialDarkOverlay.activeSelf);
    }

    [Fact]
    public void ShopBeforeLevelThreeOnlyTellsWhereItUnlocks()
    {
        // With only level 1 starred, the shop is still locked, so a tap shows a balloon naming
        // level 3 and opens no popup.
        TutorialMapUI tutorial = ToMap(1).tutorialMap;
        Play.Call("MapUI", "OnClickHandlerShop");
        Assert.Equal(string.Format(GameLocalization.Get("tutorialMapCompleteLevelXToUnlock"), 3), tutorial.baloonText.text);
        Assert.Empty(ModalityManager.OpenModals);
    }

    [Fact]
    public void TheDailyVideoGivesOneTomTokenAndTheRewardNoticeOncePerDay()
    {
        MapUI map = ToMap(1);
        Assert.True(map.getMoneyButton.activeSelf);
        Play.Call("MapUI", "OnClickHandlerWatchRewardVideo");
        // One video grants one Tom token and opens the reward notice.
        Assert.Equal(1, Get<ItemServices>().GetQuantityForItem("SummonTom"));
        Assert.Equal("1 " + GameLocalization.Get("itemShopTomTokenTitle"), Play.Find<ModalPopupRewardNotification>().description.text);
        Assert.False(map.getMoneyButton.activeSelf);
        // The day of the year is stored as used, the button hides, and a second call grants
        // nothing more.
        Assert.True(Get<MapStateModel>().isEdgarVideoUsedToday(System.DateTime.Now.DayOfYear));
        Play.Call("ModalPopupRewardNotification", "OnClickHandlerClose");
        Play.Wait(0.5f);
        Assert.Empty(ModalityManager.OpenModals);
        Play.Call("MapUI", "OnClickHandlerWatchRewardVideo");
        Assert.Equal(1, Get<ItemServices>().GetQuantityForItem("SummonTom"));
    }

    // The game first started on firstDay; the daily reward was collected on each of the days given.
    private static ModalPopupDailyReward OpenDailyReward(System.DateTime firstDay, int collected)
    {
        string prefs = "{\"firstStartDay\":\"" + firstDay.ToString("yyyy-MM-dd") + "\"}";
        // Claimed indices are 0 to collected − 1, capped at 6, and the last claim was yesterday,
        // so today's reward can be collected.
        string rewards = "{\"rewards\":{\"dailyReward\":{\"indices\":[" + string.Join(",", Enumerable.Range(0, collected).Select(i => System.Math.Min(i, 6)))
            + "],\"lastClaim\":\"" + System.DateTime.Now.AddDays(-1).ToString("o") + "\"}}}";
        // Both files are written into the boot folder before the app loads them, and levels 1 to 3
        // get a star each.
        ToMap(folder =>
        {
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "PlayerPrefs.json"), prefs);
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "RewardState.json"), rewards);
        }, 1, 1, 1);
        // What the daily reward button of the settings does.
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/DailyRewardPopUp", IModalMaskType.NonMasked), true, true);
        // The popup is added as a modal and then told through DailyRewardModalStarted that it has
        // started.
        Get<DailyRewardModalStarted>().Dispatch();
        return Play.Find<ModalPopupDailyReward>();
    }

    private static bool Shows(DailyRewardTicket ticket, string part)
    {
        // A grid ticket shows a state by activating the child with that name.
        return ticket.transform.Find(part).gameObject.activeSelf;
    }

    [Fact]
    public void DailyRewardGridShowsCollectedTodayAndComingDaysAndCollectGrantsToday()
    {
        // Started 5 days ago with 2 claims: tickets 0 and 1 are checked, ticket 2 is today at 100,
        // later tickets show only DAY, and the seventh is worth 500.
        ModalPopupDailyReward popup = OpenDailyReward(System.DateTime.Now.AddDays(-5), 2);
        Assert.True(Shows(popup.rewardGrid[0], "Checkmark") && Shows(popup.rewardGrid[1], "Checkmark"));
        Assert.True(Shows(popup.rewardGrid[2], "TODAY"));
        Assert.Equal("100", popup.rewardGrid[2].transform.Find("PRICE").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Shows(popup.rewardGrid[3], "DAY") && !Shows(popup.rewardGrid[3], "Checkmark") && !Shows(popup.rewardGrid[3], "TODAY"));
        Assert.Equal("500", popup.rewardGrid[6].transform.Find("PRICE").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(popup.collectButton.activeSelf);

        Play.Call("ModalPopupDailyReward", "OnClickHandlerCollect");
        Play.Wait(0.5f);
        Assert.Equal(100, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        // Collecting pays today's 100, adds a third index to the history and closes the popup.
        Assert.Equal(3, Get<RewardStateModel>().GetRewardIndexHistory("dailyReward").Count);
        Assert.Empty(ModalityManager.OpenModals);
    }

    [Fact]
    public void AfterAllSevenDaysTheSeventhDaysRewardIsDoubledUpWithAVideo()
    {
        // Seven claims fill indices 0 to 6, so the seventh ticket is offered again as today.
        ModalPopupDailyReward popup = OpenDailyReward(System.DateTime.Now.AddDays(-9), 7);
        Assert.True(Shows(popup.rewardGrid[6], "TODAY"));
        Play.Call("ModalPopupDailyReward", "OnClickHandlerDouble");
        Play.Wait(0.5f);
        // The video choice ends with 500 soft currency and closes the popup.
        Assert.Equal(500, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.Empty(ModalityManager.OpenModals);
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(-1, false)]
    public void TheDailyRewardStaysInfoOnlyOnTheDayOfTheFirstStart(int firstDay, bool infoMode)
    {
        // When the first start is today, the popup only informs, with an OK button; from the next
        // day on it offers Collect. Either way ticket 0 is today.
        ModalPopupDailyReward popup = OpenDailyReward(System.DateTime.Now.AddDays(firstDay), 0);
        Assert.Equal(infoMode, popup.okButton.activeSelf);
        Assert.Equal(!infoMode, popup.collectButton.activeSelf);
        Assert.True(Shows(popup.rewardGrid[0], "TODAY"));
    }

    [Fact]
    public void BackOnTheMapFromALevelItsStationPlaysTheStarsEffectAfterAnInterstitial()
    {
        // Level 196 ends with 2 stars after 195 one-star levels, and levelName "196" marks it as
        // the level just left.
        ToMap(Enumerable.Repeat(1, 195).Append(2).ToArray());
        int interstitials = 0;
        Get<RequestInterstitialSignal>().AddListener(() => interstitials++);
        LevelLoader.levelName = "196";
        LevelLoader.LoadMap();
        // The return passes through the Load scene before it reaches the Map, and frames run until
        // each one is the active scene.
        foreach (string scene in new[] { "Load", "Map" })
        {
            while (Play.Scene != scene)
            {
                EngineLoop.RunFrames(1);
            }
        }
        Play.Wait(0.2f);
        MapUI map = Play.Find<MapUI>();
        LevelStation station = Stations()[195];
        // Exactly one interstitial is requested on the way back.
        Assert.Equal(1, interstitials);
        Assert.Equal(1f, map.scrollRect.verticalNormalizedPosition, 3);
        // The stars effect is playing and star1 is still hidden, then it appears a second later,
        // with two of three stars lit.
        Assert.True(station.stars.transform.GetChild(3).GetChild(1).gameObject.activeSelf);
        Assert.False(station.star1.gameObject.activeSelf);
        Play.Wait(1f);
        Assert.True(station.star1.gameObject.activeSelf);
        Assert.Equal(new[] { map.starOn, map.starOn, map.starOff }, new[] { station.star1.sprite, station.star2.sprite, station.star3.sprite });
    }

    [Fact]
    public void TheMapsButtonsOpenShopSettingsEventsAndMessagesAndALogInPaysItsRewardOnTheMapsNextStart()
    {
        // The events button shows from level 11 on (TutorialMapUI.EVENT_LEVEL_HIDE).
        ToMap(Enumerable.Repeat(1, 10).ToArray());
        // The sale runs (GeneralParameterConfigData): its buttons count down from the map's start.
        PromotingPurchasingManager sale = Play.Find<PromotingPurchasingManager>();
        Assert.True(sale.starterPackButton.activeSelf);
        // The starter pack timer reads hours, minutes and seconds, as h:mm:ss.
        Assert.Matches("^\\d+:\\d\\d:\\d\\d$", sale.starterPackButton.GetComponentInChildren<PromotionPopupTimerView>().timerCounter.text);
        // Each row gives the object, its handler and the path of the popup it must open last. All
        // popups are closed after each row.
        foreach (string[] tap in new[] { new[] { "MapUI", "OnClickHandlerShop", "Prefabs/Popup/Map/Shop" },
            new[] { "MapUI", "OnClickHandlerSettings", "Prefabs/Popup/Map/SettingsPopup" },
            new[] { "EventRequestExtendedView", "OnClick", "GamePopups/AvailableEventsPopup" },
            new[] { "MapUI", "OnClickHandlerMessage", "Prefabs/Popup/Map/MessagePopup" } })
        {
            Play.Call(tap[0], tap[1]);
            Assert.Equal(tap[2], ModalityManager.OpenModals.Last().Handle.Path);
            Get<IModalityManager>().CloseAllModals();
            Play.Wait(0.5f);
        }

        // The log-in syncs the new account; after the sync the map reloads.
        Play.Call("FacebookButtonLogin", "Login");
        // While the new account syncs, the coins are still 0 and the progress-updating popup
        // shows.
        Assert.Equal(0, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.NotNull(GameObject.Find("UpdatingGameProgress(Clone)"));
        Play.Wait(4f);
        Assert.Equal("Map", Play.Scene);
        // After the reload, the log-in reward of 100 coins and the FbConnect item are held, and a
        // prompt popup is open.
        Assert.Equal(100, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.True(Get<InventoryStateModel>().HasItem("FbConnect"));
        Assert.Equal("Prefabs/Popup/Map/PromptPopup", ModalityManager.OpenModals.Last().Handle.Path);
    }
}
