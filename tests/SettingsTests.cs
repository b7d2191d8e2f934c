/*
 * Drives settings, analytics, ads, account sync, the tools scene, several popups and the tutorial
 * pointer end to end through the Play helpers. Each test boots the engine loop into a fresh data
 * folder, reaches the game's shared instances with Get, calls handlers by type and method name,
 * and advances time by frames or seconds. Log captures what a step writes to standard output, so
 * tests can check analytics events, ad messages and opened URLs. IsOpen reads the modality
 * manager's open list by resource path. Console.Out and Time.timeScale are process-wide, so the
 * tests that change them put them back.
 */
using System;
using Object = UnityEngine.Object;
using System.IO;
using System.Linq;
using strange.extensions.context.impl;
using TabTale;
using UnityEngine;
using Xunit;
using static Play;

public class SettingsTests
{

    /// <summary>What the log (standard output) receives while the action runs.</summary>
    private static string Log(Action action)
    {
        // Kept so the finally block can restore it.
        TextWriter output = Console.Out;
        StringWriter log = new StringWriter();
        // From here on, anything written through Console during the action goes into log.
        Console.SetOut(log);
        try
        {
            // If the action throws, no catch runs: the exception propagates after the finally
            // block and no log is returned.
            action();
        }
        finally
        {
            // Restoring in finally keeps later tests from writing into this StringWriter after a
            // failed assertion inside the action.
            Console.SetOut(output);
        }
        return log.ToString();
    }

    /// <summary>
    /// Each event is flattened into "name: key=value" text, with nested objects in braces and lists
    /// in brackets. The transaction assertion expects the currency passed as SOFT to be reported
    /// under the name COIN.
    /// </summary>
    [Fact]
    public void AnalyticsEventsReachTheStandInWithTheirParameters()
    {
        Play.Boot();
        DeltaDNAEventsService events = Get<DeltaDNAEventsService>();
        string log = Log(() =>
        {
            // Traced through the assertions: "meals" becomes levelObjective, 1 and 3 become the
            // one-star and three-star objectives, and "1" and "Level 1" become missionID and
            // missionName.
            events.MissionStartedEvent(false, "meals", 1, 2, 3, "1", "Level 1", 0);
            events.TransactionEvent("Hat", 1, "Hat", "outfit", 300, "SOFT", "SOFT", "Hat", "PURCHASE");
            // One item of amount 2 shows up as itemAmount=2, itemName=Magnet, itemType=powerup,
            // and the final true is logged as rvDoubleReward=True.
            events.RewardCollectedEvent("daily", new[] { new TransactionItemData(2, "Magnet", "powerup") }, null, true);
            events.SalesPopUpImpression("s", "e", "sale", "map");
        });
        Assert.Contains("Analytics event missionStarted: appVersion=", log);
        Assert.Contains("missionID=1, missionName=Level 1, levelObjective=meals, levelObjectiveStarOne=1, levelObjectiveStarThree=3", log);
        Assert.Contains("productsSpent={virtualCurrencies=[{virtualCurrency={virtualCurrencyAmount=300, virtualCurrencyName=COIN", log);
        Assert.Contains("reward={rewardName=daily, rewardProducts={items=[{item={itemAmount=2, itemName=Magnet, itemType=powerup}}]}}, rvDoubleReward=True", log);
        Assert.Contains("Analytics event salesPopUpImpression: campaignStart=s, campaignEnd=e, campaignName=sale, origin=map", log);
    }

    /// <summary>
    /// Which level was won decides the outcome: after winning "2" the ad state stays NONE, while
    /// after winning "3" it ends at INTERSTITIAL_CLOSED.
    /// </summary>
    [Theory]
    [InlineData("2", SignalBoard.AdState.NONE)]
    [InlineData("3", SignalBoard.AdState.INTERSTITIAL_CLOSED)]
    public void GoingToTheMapAsksForAnInterstitialFromTheConfiguredLevelAndVideosMuteSoundWhileShown(string wonLevel, SignalBoard.AdState state)
    {
        Play.Boot();
        LevelStateData level = Get<LevelStateModel>().GetLevel(wonLevel);
        // Adds a LEVEL_STARS progress entry of 1 and saves it, so the level has stars when the map
        // load looks at progress.
        level.progress.Add(new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), 1));
        Get<LevelStateModel>().SetLevel(level);
        SignalBoard board = Get<SignalBoard>();
        string log = Log(() => LevelLoader.LoadMap());
        Assert.Equal(state, board.adState);
        // The shown-and-closed message must appear exactly when an interstitial state was reached,
        // and never when the state is NONE.
        Assert.Equal(state != SignalBoard.AdState.NONE, log.Contains("Interstitial (stand-in): shown and closed"));

        SoundManager sound = Get<SoundManager>();
        bool mutedWhileShown = false;
        // AddOnce samples the mute state at the moment the closed signal fires, while the video
        // still counts as shown. Both the Music and Main layers must be muted then.
        Get<RewardedAdClosedSignal>().AddOnce(watched => mutedWhileShown = sound.IsLayerMuted(SoundLayer.Music) && sound.IsLayerMuted(SoundLayer.Main));
        // The rewarded video for 10 soft currency finishes within this dispatch, so by the next
        // line the listener has run and music has been unmuted again.
        Get<RequestRewardedAdsSignal>().Dispatch(new GameElementData(GameElementType.Currency, "SOFT", 10));
        Assert.True(mutedWhileShown);
        Assert.False(sound.IsLayerMuted(SoundLayer.Music));
        Assert.Equal(SignalBoard.AdState.VIDEO_CLOSED, board.adState);

        // A video closed before its end, as the ad network reports it, brings the sound back too.
        Get<RewardedAdWillShowSignal>().Dispatch();
        Get<RewardedAdClosedSignal>().Dispatch(false);
        // The result comes after the early close, with false and no reward; after it the Main
        // layer must be unmuted.
        Get<RewardedAdResultSignal>().Dispatch(false, null);
        Assert.False(sound.IsLayerMuted(SoundLayer.Main));
    }

    /// <summary>
    /// Returns null when no notice clone exists, so tests can assert that it has gone.
    /// </summary>
    private static string NoticeText()
    {
        GameObject notice = GameObject.Find("UpdatingGameProgress(Clone)");
        return notice == null ? null : notice.transform.Find("TextPlate/Text").GetComponent<UnityEngine.UI.Text>().text;
    }

    [Fact]
    public void ModelSyncShowsTheNoticeOnTheMapAndThenReloadsTheMap()
    {
        Play.Boot();
        // The wait lets the map finish loading before the sync starts.
        LevelLoader.LoadCustomScene("Map");
        Play.Wait(2f);
        Assert.Equal("Map", Play.Scene);

        // A new account's first log-in syncs it: the notice shows while the sync runs, then the map reloads.
        Get<ISocialNetworkService>().Login();
        Play.Wait(0.5f);
        Assert.Equal("Updating game progress...", NoticeText());
        // Exactly one notice canvas may exist while the sync runs.
        Assert.Single(Object.FindObjectsOfType<Canvas>(), c => c.name == "UpdatingGameProgress(Clone)");
        // Steps one frame at a time for at most 60 frames and stops as soon as the scene leaves
        // Map, so the Load scene is caught before it moves on.
        for (int frame = 0; frame < 60 && Play.Scene == "Map"; frame++)
        {
            EngineLoop.RunFrames(1);
        }
        Assert.Equal("Load", Play.Scene);
        Assert.Null(NoticeText());
        // After the Load scene, the map must come back within two seconds.
        Play.Wait(2f);
        Assert.Equal("Map", Play.Scene);
    }

    [Fact]
    public void ConfigUploadSendsEveryRowOfEveryTableToTheServerStandIn()
    {
        Play.Boot();
        Play.Open("Tools");
        // Each config table file is expected to hold a JSON array, and each row becomes one file
        // under server/config/<table>. For example, a table of three rows must leave three .json
        // files.
        foreach (string table in Directory.GetFiles(Path.Combine(Views.Folder, "Config"), "*.json"))
        {
            string folder = Path.Combine(Application.persistentDataPath, "server", "config", Path.GetFileNameWithoutExtension(table));
            int rows = System.Text.Json.JsonDocument.Parse(File.ReadAllText(table)).RootElement.GetArrayLength();
            Assert.Equal(rows, Directory.GetFiles(folder, "*.json").Length);
        }
        // Row files are named after their key, and values are stored as JSON strings, so the match
        // includes the quotes around 5.
        Assert.Contains("\"value\":\"5\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "server/config/GeneralParameterConfigData/MaxEnergy.json")));
    }

    [Fact]
    public void TemplateControllersStartWinAndLoseMatchesAndChangeScenes()
    {
        Play.Boot();
        Play.Open("Tools");
        Play.Call("UIStartMatch", "StartMatch", "2");
        // Win writes MatchState.json. It must show Won, an earned "Tests" currency of 1, and level
        // "2" marked Won in the level model.
        Play.Call("GameController", "Win");
        MatchStateData match = StateFile.Load<MatchStateData>("MatchState.json");
        Assert.Equal(MatchStatus.Won, match.status);
        Assert.Equal(1, match.currencyEarned.Single(c => c.key == "Tests").value);
        Assert.Equal(MatchStatus.Won, Get<LevelStateModel>().GetLevel("2").status);
        Play.Call("UIStartMatch", "StartMatch", "3");
        Play.Call("GameController", "Lose");
        // A lost match earns no currency, so the saved list is empty.
        Assert.Empty(StateFile.Load<MatchStateData>("MatchState.json").currencyEarned);
        Assert.Equal(MatchStatus.Lost, Get<LevelStateModel>().GetLevel("3").status);

        Play.Call("UIChangeScene", "LoadLevel", "Map");
        Assert.Equal("Map", Play.Scene);
        Play.Open("Tools");
        // A number past the last scene is refused at once, as a name not in the build is, and the scene stays.
        Play.Call("UIChangeScene", "LoadLevel", "9");
        Assert.Equal("Tools", Play.Scene);
        Assert.NotNull(Play.Find<UIChangeScene>());
        // A number is taken as a build index, and index 4 loads the Game scene.
        Play.Call("UIChangeScene", "LoadLevel", "4");
        Assert.Equal("Game", Play.Scene);
    }

    [Fact]
    public void LayoutDesignerPicksPlacesRotatesAndClearsAndKeepsATableInsideItsLimits()
    {
        Play.Boot();
        Play.Open("Tools");
        // The Tools scene spawns three obstacle clones.
        Assert.Equal(3, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Obstacle(Clone)"));
        GameObject table = GameObject.Find("Table");
        GameObject seat = GameObject.Find("Seat");
        // The same point (2,5) picks nothing for the level designer but picks the table for the
        // layout designer, while (-2,5) picks the seat.
        Play.Call("LevelDesignerRoot", "SetMousePositionFromPosition", "2,5");
        Assert.Null(EngineLoop.CallHandler("LevelDesignerRoot", "PickObjectUnderMouse"));
        Play.Call("LevelDesignerRoot", "SetMousePositionFromPosition", "-2,5");
        Assert.Same(seat, EngineLoop.CallHandler("LevelDesignerRoot", "PickObjectUnderMouse"));
        Play.Call("LayoutDesignerRoot", "SetBrushPositionFromPosition", "2,5");
        Assert.Same(table, EngineLoop.CallHandler("LayoutDesignerRoot", "PickObjectUnderMouse"));

        // A touch area brushed over a table sits three grid steps below it; elsewhere it snaps to the grid inside the limits.
        Play.Call("LayoutDesignerRoot", "SetMoveMode", "Seat");
        // While the seat is carried in move mode, its collider is off. SetNormalMode turns the
        // carried object's collider back on, as the table check at the end shows.
        Assert.False(seat.GetComponent<Collider2D>().enabled);
        Play.Call("LayoutDesignerRoot", "SetBrushPositionFromPosition", "2.1,4.6");
        // Brushed over the table at (2,5), the seat lands three quarter-unit steps below it: 5 - 3
        // × 0.25 = 4.25.
        Assert.Equal(new Vector3(2f, 4.25f, 0f), seat.transform.position);
        Play.Call("LayoutDesignerRoot", "SetBrushPositionFromPosition", "1.37,20,3");
        // Elsewhere, the brush snaps and clamps: 1.37 snaps to 1.25 on the quarter grid, and y =
        // 20 is held at the upper limit of 10.25.
        Assert.Equal(new Vector3(1.25f, 10.25f, 51.25f), EngineLoop.CallHandler("LayoutDesignerRoot", "GetPlacementPosition"));
        // Two clockwise turns and one anticlockwise turn leave one net clockwise step, and z is
        // compared with the expected 5 to three decimal places.
        Play.Call("LayoutDesignerRoot", "RotateBrushClockwise");
        Play.Call("LayoutDesignerRoot", "RotateBrushClockwise");
        Play.Call("LayoutDesignerRoot", "RotateBrushAntiClockwise");
        Assert.Equal(5f, seat.transform.localEulerAngles.z, 3);
        Play.Call("LayoutDesignerRoot", "ClearBrush");
        // ClearBrush destroys the carried seat. Unity's overloaded == reports a destroyed object
        // as null, while Assert.Null would see a live C# reference.
        Assert.True(seat == null);

        Play.Call("LayoutDesignerRoot", "SetMoveMode", "Table");
        Play.Call("LayoutDesignerRoot", "SetBrushPositionFromPosition", "9,5.1");
        // x = 9 is held at the limit of 3.75, and y = 5.1 snaps to 5.
        Assert.Equal(new Vector3(3.75f, 5f, 0f), table.transform.position);
        Play.Call("LayoutDesignerRoot", "SetNormalMode");
        Assert.True(table.GetComponent<Collider2D>().enabled);
    }

    private static bool IsOpen(string path)
    {
        // Matches any open modal by path, including one covered by another.
        return ModalityManager.OpenModals.Any(view => view.Handle.Path == path);
    }

    [Fact]
    public void SettingsKeepMusicSignInAndOpenTheirPopupsThenClose()
    {
        Play.Boot();
        // Allows the social network, so the sign-in handlers act instead of being skipped.
        PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
        // Adding the handle and dispatching its started signal opens settings the same way the map
        // does.
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/SettingsPopup", IModalMaskType.Masked));
        Get<SettingsPopupModalStarted>().Dispatch();
        Play.Wait(1f);
        ModalPopupSettings settings = Play.Find<ModalPopupSettings>();
        Assert.Equal("Music", settings.musicTitleText.text);
        // Toggling music swaps the icon to the musicOff sprite.
        Play.Call("ModalPopupSettings", "OnMusicToggleButton");
        Assert.Same(settings.musicOff, settings.musicButtonIcon.sprite);

        bool restore = false;
        Get<RestorePurchaseClicked>().AddOnce(() => restore = true);
        string log = Log(() =>
        {
            // All handlers run inside one capture, so every expected console line is checked
            // against one log, and none of them may log an exception.
            foreach (string handler in new[] { "OnClickHandlerFb", "OnClickHandlerGooglePlay", "OnClickHandlerLeaderboard", "OnClickHandlerAchievement",
                "OnClickReplayButton", "OnClickHandlerDailyReward", "OnClickHandlerRestorePurchase", "onPolicyButtonClick", "OnCreditsButtonCliced" })
            {
                Play.Call("ModalPopupSettings", handler);
            }
        });
        Assert.True(IsOpen("Prefabs/Popup/Map/PromptPopup") && IsOpen("Prefabs/Popup/Map/DailyRewardPopUp") && IsOpen("Prefabs/Popup/Map/CreditsPanel"));
        Assert.True(settings.GooglePlayCheck.activeSelf && settings.googlePlayPanel.activeSelf && restore);
        foreach (string line in new[] { "Social sync: connected PlayServices", "leaderboard shown", "achievements shown", "PlayFullScreenMovie: IntroVideo/", "OpenURL http://www.publisher.example/privacy_policy.html" })
        {
            Assert.Contains(line, log);
        }
        Assert.DoesNotContain("Exception", log);
        // Once an FbConnect item is owned, the Facebook handler shows the checkmark.
        Get<InventoryStateModel>().IncreaseQuantity("FbConnect", 1);
        Play.Call("ModalPopupSettings", "OnClickHandlerFb");
        Assert.True(settings.fbCheckmark.activeSelf);

        Play.Call("ModalPopupSettings", "OnClickHandlerClose");
        Play.Wait(1f);
        Assert.False(IsOpen("Prefabs/Popup/Map/SettingsPopup"));
        // EngineLoop.Boot reuses the current data folder, unlike Play.Boot, so the music must
        // still be muted after the reboot: the toggle persisted.
        EngineLoop.Boot();
        Assert.True(Get<SoundManager>().IsLayerMuted(SoundLayer.Music));
    }

    [Theory]
    [InlineData("OnClickHandlerClose", "Close", false)]
    [InlineData("OnLaterClicked", "Later", true)]
    [InlineData("OnRateUsClicked", "Rate", true)]
    public void RateUsOpensAtTheConfiguredLevelsAndNeverAgainOnceAskedSo(string handler, string result, bool never)
    {
        // The map asks for it at my highest level won: 6, then after restarts 6 again and 15.
        MapTests.ToMap(folder => File.WriteAllText(Path.Combine(folder, "ProgressState.json"), "{ \"maxLevel\": 6 }"), 1, 1, 1, 1, 1, 1);
        Play.Wait(1f);
        Assert.True(IsOpen("Prefabs/Popup/Map/RateUsPopUp"));
        if (never)
        {
            // Ticking NeverShow before the Later and Rate answers makes them log "never ask
            // again", while Close skips the tick.
            EngineLoop.Tap("NeverShow");
        }
        string log = Log(() => Play.Call("ModalPopupRateUs", handler));
        Assert.Contains("Rate us: " + result, log);
        Assert.Equal(never, log.Contains("never ask again"));
        Assert.Equal(result == "Rate", log.Contains("OpenURL market://"));
        Play.Wait(1f);
        Assert.False(IsOpen("Prefabs/Popup/Map/RateUsPopUp"));

        // Each pass reboots into the same folder, overwrites maxLevel, and loads the map through
        // StartingLoader. Level 6 never reopens the popup, and 15 reopens it only for the Close
        // row.
        foreach (int level in new[] { 6, 15 })
        {
            EngineLoop.Boot();
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "ProgressState.json"), "{ \"maxLevel\": " + level + " }");
            Play.Wait(2f);
            Play.Call("StartingLoader", "OnClickHandlerLoadLevel", "Map");
            Play.Wait(3f);
            Assert.Equal("Map", Play.Scene);
            Assert.Equal(level == 15 && !never, IsOpen("Prefabs/Popup/Map/RateUsPopUp"));
        }
    }

    [Fact]
    public void CreditsOpenFromSettingsScrollByThemselvesAndByDragThenClose()
    {
        Play.Boot();
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/SettingsPopup", IModalMaskType.Masked));
        Play.Call("ModalPopupSettings", "OnCreditsButtonCliced");
        Transform text = Play.Find<ModalCreditsPanelControl>().ScrollableText;
        Play.Wait(0.5f);
        // After half a second the text still sits at its start of -2000.
        Assert.Equal(-2000f, text.localPosition.y);
        Play.Wait(1.5f);
        float scrolled = text.localPosition.y;
        // It then scrolls upward by itself, to between -1900 and -1600 after 1.5 seconds more.
        Assert.InRange(scrolled, -1900f, -1600f);
        Play.Drag("ModalCreditsPanelControl", 0, 300);
        // A 300-unit upward drag moves it by 300 to 320, the extra coming from auto-scroll during
        // the drag frames.
        Assert.InRange(text.localPosition.y, scrolled + 300f, scrolled + 320f);
        Play.Wait(5f);
        // Scrolling stops at -800.
        Assert.Equal(-800f, text.localPosition.y);

        Play.Call("ModalCreditsPanel", "OnCloseClickButton");
        Play.Wait(1f);
        Assert.False(IsOpen("Prefabs/Popup/Map/CreditsPanel"));
        // Closing the credits leaves the settings popup under them open.
        Assert.True(IsOpen("Prefabs/Popup/Map/SettingsPopup"));
    }

    [Fact]
    public void StoryIntroPlaysItsFramesInOrderAndSkipClosesIt()
    {
        Play.Boot();
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Game/StoryIntro", IModalMaskType.Masked));
        EngineLoop.RunFrames(1);
        ModalStoryIntro intro = Play.Find<ModalStoryIntro>();
        Play.Call("ModalStoryIntro", "BLAblaOPET");
        // The frames alternate between two holders: frame 1 in holder 0, frame 2 in holder 1 after
        // 3.5 seconds, and frame 3 back in holder 0 after 3.25 more.
        Assert.Equal("StoryFrame1", intro.frameHolder[0].sprite.name);
        Play.Wait(3.5f);
        Assert.Equal("StoryFrame2", intro.frameHolder[1].sprite.name);
        Play.Wait(3.25f);
        Assert.Equal("StoryFrame3", intro.frameHolder[0].sprite.name);
        Play.Call("ModalStoryIntro", "OnSkipButtonClick");
        // Skip does not close the popup at once; it is gone within 1.1 seconds.
        Assert.True(IsOpen("Prefabs/Popup/Game/StoryIntro"));
        Play.Wait(1.1f);
        Assert.False(IsOpen("Prefabs/Popup/Game/StoryIntro"));
    }

    [Fact]
    public void TutorialPointerPulsarGrowsPulsesOnUnscaledTimeAndShrinksAway()
    {
        Play.Boot();
        Pulsar pulsar = new GameObject("TutorialHand").AddComponent<Pulsar>();
        EngineLoop.RunFrames(1);
        // With scaled time stopped, any movement shows that the pulse runs on unscaled time.
        Time.timeScale = 0f;
        pulsar.StartPulse(true);
        Play.Wait(0.1f);
        // After 0.1 seconds the pointer has grown to full size.
        Assert.Equal(Vector3.one, pulsar.transform.localScale);
        for (int frame = 0; frame < 60; frame++)
        {
            EngineLoop.RunFrames(1);
            // For 60 frames the scale stays between 0.9 and 1.2, and afterwards it must differ
            // from 1, so it really pulses.
            Assert.InRange(pulsar.transform.localScale.x, 0.9f, 1.2f);
        }
        Assert.NotEqual(1f, pulsar.transform.localScale.x);
        pulsar.StopPulse();
        Play.Wait(0.2f);
        // StopPulse shrinks the pointer and deactivates it within 0.2 seconds.
        Assert.False(pulsar.active || pulsar.gameObject.activeSelf);
        // timeScale is global, so it is set back to normal speed for later tests.
        Time.timeScale = 1f;
    }
}
