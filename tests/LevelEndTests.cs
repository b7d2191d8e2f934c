/*
 * Checks how a level ends and what follows: pause and resume, quitting, a win with mystery boxes
 * and the end screen, restarting after a win, the choices on the revive screen, the back key on
 * the first level, and the last level's outro. Each test boots, answers the age gate, starts a
 * level through MatchStateModel and LevelLoader, and waits until Game.game is playing. It then
 * drives the popups by calling their handlers, and reads the open modals by their prefab names.
 */
using strange.extensions.context.impl;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;
using static Play;

public class LevelEndTests
{
    // Starts a level the way LevelTests does and waits until its play begins.
    private static Game Start(string level, System.Action setup = null)
    {
        Play.Boot();
        PlayerPrefs.SetInt("isAgePromptAnswered", 1);
        Play.Wait(2f);
        // setup runs after boot and before the match starts, so saved stars or a worn costume are
        // in place when the level loads.
        setup?.Invoke();
        Get<MatchStateModel>().StartMatchInLevel(level);
        LevelLoader.LoadLevel();
        // The test waits up to 10 seconds for the level's Game object to exist and reach PLAYING.
        Play.WaitUntil(() => Game.game != null && Game.game.state == Game.State.PLAYING, 10f);
        return Game.game;
    }

    private static string[] Popups()
    {
        // Each open modal is named by the part of its handle path after the last slash, so
        // "Prefabs/Popup/Map/MessagePopup" gives "MessagePopup". The names keep the order in which
        // OpenModals lists them.
        return ModalityManager.OpenModals.Select(view => view.Handle.Path.Substring(view.Handle.Path.LastIndexOf('/') + 1)).ToArray();
    }

    [Fact]
    public void PauseStopsTheLevelKeepsTheTogglesResumesAfterTheCountdownAndQuitCostsALife()
    {
        Game game = Start("3");
        SoundManager sound = Get<SoundManager>();
        Play.Call("LevelUI", "OnClickHandlerPause");
        Assert.Equal(new[] { "PausePanel" }, Popups());
        // Pausing sets timeScale to 0, and it stays at 0 through the countdown after resume,
        // returning to 1 only once the countdown popup has gone.
        Assert.Equal(0, Time.timeScale);
        Play.Call("ModalPopupPausePanel", "OnClickHandlerToggleMusic");
        Assert.True(sound.IsLayerMuted(SoundLayer.Music));
        Play.Call("ModalPopupPausePanel", "OnClickHandlerResume");
        Play.Wait(1f);
        Assert.Equal(new[] { "BigCountdown" }, Popups());
        Assert.Equal(0, Time.timeScale);
        Play.Wait(3f);
        Assert.Empty(Popups());
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(Game.State.PLAYING, game.state);

        // The back key during play opens the same pause panel, and the music toggle set earlier is
        // still on.
        Input.PressKey(KeyCode.Escape);
        Play.Wait(0.6f);
        Assert.Equal(new[] { "PausePanel" }, Popups());
        Assert.True(sound.IsLayerMuted(SoundLayer.Music));
        // The lives are read just before quitting, so the last checks can show that exactly one
        // life is taken despite the repeated taps.
        int lives = Get<EnergySystemService>().EnergyAmount;
        Play.Call("ModalPopupPausePanel", "OnClickHandlerQuit");
        // A second tap and the back key while the panel animates out change nothing.
        Play.Call("ModalPopupPausePanel", "OnClickHandlerQuit");
        Input.PressKey(KeyCode.Escape);
        Play.WaitUntil(() => Play.Scene == "Map", 5f);
        Assert.Equal("Map", Play.Scene);
        Assert.Equal(lives - 1, Get<EnergySystemService>().EnergyAmount);
        // Quitting records level 3 as lost.
        Assert.Equal(MatchStatus.Lost, Get<LevelStateModel>().GetLevel("3").status);
    }

    // Feeds the kid until two meals are eaten and lets go: a small win on level 1 when the time is up.
    private static void WinLevel(Game game)
    {
        Patron kid = game.allPatrons.Select(t => t.GetComponent<Patron>()).First(p => p.config.id == "Kid");
        Input.Press(kid.seat.transform.position);
        Play.WaitUntil(() => game.mealsEaten == 2, 6f);
        Input.Release();
        // The test waits up to 70 seconds for the first modal, which the win flow opens when the
        // level ends.
        Play.WaitUntil(() => ModalityManager.OpenModals.Count > 0, 70f);
    }

    [Fact]
    public void AWinOpensTheBoxesOneByOneThenCountsUpTheEndScreenAndNextSavesTheResult()
    {
        Game game = Start("1");
        InventoryStateModel inventory = Get<InventoryStateModel>();
        CurrencyStateModel currency = Get<CurrencyStateModel>();
        // Two boxes are stocked before the win; the reward view opens on the first, which leaves
        // one.
        inventory.SetQuantity("MysteryBox", 2);
        WinLevel(game);
        int coins = currency.GetCurrencyAmount(Currency.SOFT);
        Assert.Equal(new[] { "MysteryBoxRewardView" }, Popups());
        Assert.Equal(1, inventory.GetQuantity("MysteryBox"));
        Assert.True(coins > 0);
        Play.Call("ModalMysteryBoxRewardView", "OnDiplayTapClicked");
        Play.Wait(3.5f);
        // Doubling after the opening wait doubles the coins: 40 coins become 80.
        Play.Call("ModalMysteryBoxRewardView", "OnDoubleButtonCliced");
        Assert.Equal(2 * coins, currency.GetCurrencyAmount(Currency.SOFT));
        // The next video that gets ready does not offer the double again.
        Assert.Null(GameObject.Find("DOUBLEREWARD_BTN(GREEN)"));
        // The prize list opens above the reward view and closes back to it; the next tap moves on
        // to the second box.
        Play.Call("ModalMysteryBoxRewardView", "OnPrizesButtonCliced");
        Assert.Equal(new[] { "MysteryBoxRewardView", "MysteryBoxPrizeListView" }, Popups());
        Play.Call("ModalMysteryBoxPrizeListView", "OnCloseButtomCliced");
        Play.Wait(1f);
        Play.Call("ModalMysteryBoxRewardView", "OnDiplayTapClicked");
        Play.Wait(1f);
        Assert.Equal(new[] { "MysteryBoxRewardView" }, Popups());
        Assert.Equal(0, inventory.GetQuantity("MysteryBox"));
        Play.Call("ModalMysteryBoxRewardView", "OnDiplayTapClicked");
        Play.Wait(3.5f);
        Play.Call("ModalMysteryBoxRewardView", "OnDiplayTapClicked");
        Play.Wait(1f);
        Assert.Equal(new[] { "EndScreen" }, Popups());
        // The coins are read again once the boxes are done, so the final check measures only what
        // the end screen's Next credits.
        coins = currency.GetCurrencyAmount(Currency.SOFT);

        Play.Wait(4f);
        ModalPopupEndScreen end = Play.Find<ModalPopupEndScreen>();
        // The shown score is the run's score plus its collected bonus, and the win earns one star
        // out of three.
        Assert.Equal((game.score + game.colectedBonusScore).ToString(), end.winScore.text);
        Assert.Equal(end.starOn, end.winStar1.sprite);
        Assert.NotEqual(end.starOn, end.winStar2.sprite);
        // The earned-coins text is the coins collected in the level plus the one-star amount, for
        // example "+35" for 20 collected and 15 for the star.
        Assert.Equal("+" + (game.softCurrencyCollectedInLevel + game.CalculateEarnedSoftCurrency(1)), end.earnedCoinsText.text);
        // A log-in swaps the connect offer for the friends part: my row with this run's score.
        Assert.True(end.notConnectedPart.gameObject.activeInHierarchy);
        Play.Call("FacebookButtonLogin", "Login");
        Assert.False(end.notConnectedPart.gameObject.activeInHierarchy);
        Assert.Equal(game.score.ToString(), end.levelFriendsLeaderboardView.parent.GetComponentsInChildren<FBFriendListElement>().Single().score.text);
        Play.Call("ModalPopupEndScreen", "OnClickHandlerNextLevel");
        Play.WaitUntil(() => Play.Scene == "Map", 5f);
        Assert.Equal("Map", Play.Scene);
        LevelStateData saved = Get<LevelStateModel>().GetLevel("1");
        Assert.Equal(MatchStatus.Won, saved.status);
        Assert.Equal(game.score, saved.score);
        Assert.Equal(1, Get<LevelStateModel>().GetLevelProgress("1", Game.LevelProgress.LEVEL_STARS).value);
        // Next saves the win with its score and one star, and only then adds the collected and
        // star coins to the balance.
        Assert.Equal(coins + game.softCurrencyCollectedInLevel + game.CalculateEarnedSoftCurrency(1), currency.GetCurrencyAmount(Currency.SOFT));
    }

    // An earlier 3-star win makes this 1-star replay earn no star coins, and take none.
    [Theory]
    [InlineData(0)]
    [InlineData(3)]
    public void RestartAfterAWinSavesTheWinAndReplaysTheLevel(int earlierStars)
    {
        Game game = Start("1", () =>
        {
            // The earlier stars are saved into level 1's progress before the level starts.
            LevelStateData level = Get<LevelStateModel>().GetLevel("1");
            level.progress.Add(new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), earlierStars));
            Get<LevelStateModel>().SetLevel(level);
        });
        WinLevel(game);
        Play.Call("ModalPopupEndScreen", "OnClickHandlerRestart");
        // The test waits for a different Game object in BRIEFING, so the old game still ending
        // does not count as the replay.
        Play.WaitUntil(() => Game.game != null && Game.game != game && Game.game.state == Game.State.BRIEFING, 5f);
        Assert.Equal("Game", Play.Scene);
        Assert.NotSame(game, Game.game);
        Assert.Equal(MatchStatus.Won, Get<LevelStateModel>().GetLevel("1").status);
        // The expected balance counts only this run's coins: with 3 earlier stars it is just the
        // collected coins, and with 0 it also includes the one-star amount.
        Assert.Equal(game.softCurrencyCollectedInLevel + (earlierStars == 0 ? game.CalculateEarnedSoftCurrency(1) : 0), Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));

        // With level 1 won, the back key on it pauses instead of offering to quit.
        Play.WaitUntil(() => Game.game.state == Game.State.PLAYING, 5f);
        // Once level 1 has been won, the back key opens the pause panel and not the quit-app
        // popup.
        Input.PressKey(KeyCode.Escape);
        Play.Wait(0.6f);
        Assert.Equal(new[] { "PausePanel" }, Popups());
    }

    [Theory]
    [InlineData("video")]
    [InlineData("king")]
    [InlineData("decline")]
    [InlineData("timeout")]
    public void TheReviveScreenAddsTimeOrTheLevelEndsWithALifeLostAndTheLoseScreen(string choice)
    {
        // The king costume, bought with gems and worn as the costume popup does, is worn into the level.
        Game game = Start("3", choice != "king" ? null : () =>
        {
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.HARD, 100);
            Get<IStoreManager>().BuyItem("CostumeKing");
            Get<InventoryStateModel>().SetItemInUse("CostumeKing");
        });
        // The costume is worn only in the king case, and the other three cases start the level
        // without it.
        Assert.Equal(choice == "king", Get<InventoryStateModel>().ItemInUse("CostumeKing"));
        int lives = Get<EnergySystemService>().EnergyAmount;
        // With no input the objective is never met, so the level runs until the revive screen
        // appears, and time stops there.
        Play.WaitUntil(() => ModalityManager.OpenModals.Count > 0, 70f);
        Play.Wait(0.6f);
        Assert.Equal(new[] { "ReviveScreen" }, Popups());
        Assert.Equal(GameLocalization.Get("commonLevelEndCauseObjectiveUnfulfilled"), Play.Find<ModalPopupRevive>().reviveTitle.text);
        Assert.Equal(0, Time.timeScale);
        if (choice == "video" || choice == "king")
        {
            // Both video and king continue play without losing a life, and only the king's revive
            // is recorded as the free revive of level 3.
            float timeLeft = game.levelTimeLeft;
            Play.Call("ModalPopupRevive", "OnClickHandlerContinue");
            Play.Wait(0.6f);
            Assert.Empty(Popups());
            Assert.Equal(Game.State.PLAYING, game.state);
            Assert.Equal(1, Time.timeScale);
            // For example, 3.2 seconds left must become between 17.2 and 18.2.
            Assert.InRange(game.levelTimeLeft, timeLeft + 14, timeLeft + 15);
            Assert.Equal(choice == "king", Get<MapStateModel>().IsFreeReviveUsedInLevel("3"));
            Assert.Equal(lives, Get<EnergySystemService>().EnergyAmount);
            return;
        }
        // decline uses the back key, while timeout answers nothing; after 6 seconds both reach the
        // lose screen with one life taken.
        if (choice == "decline")
        {
            Input.PressKey(KeyCode.Escape);
        }
        Play.Wait(6f);
        Assert.Equal(new[] { "EndScreen" }, Popups());
        Assert.Equal(GameLocalization.Get("commonLevelEndCauseObjectiveUnfulfilled"), Play.Find<ModalPopupEndScreen>().loseTitle.text);
        Assert.True(Play.Find<ModalPopupEndScreen>().loseTopPart.activeSelf);
        Assert.Equal(lives - 1, Get<EnergySystemService>().EnergyAmount);
        // decline retries and stays in the game scene, while timeout exits to the map. The wait
        // ends on whichever comes first: the map or a new Game.
        Play.Call("ModalPopupEndScreen", choice == "decline" ? "OnClickHandlerRetry" : "OnClickHandlerExit");
        Play.WaitUntil(() => Play.Scene == "Map" || Game.game != game, 5f);
        Assert.Equal(choice == "decline" ? "Game" : "Map", Play.Scene);
        Assert.Equal(MatchStatus.Lost, Get<LevelStateModel>().GetLevel("3").status);
        if (choice == "timeout")
        {
            // No level won yet: the map stands the hero at station 1.
            MapUI map = Play.Find<MapUI>();
            Vector3 station = map.instancedHills[0].GetComponent<MapPrefabElement>().levels[0].transform.position;
            // The hero, map.garfiled, must stand 0.4 right of and 0.3 below the first station,
            // within 0.01.
            Assert.True(Vector3.Distance(station + new Vector3(0.4f, -0.3f, 0), map.garfiled.transform.position) < 0.01f);
        }
    }

    [Theory]
    [InlineData("OnClickHandlerYesButton", true)]
    [InlineData("OnClickHandlerNoButton", false)]
    public void TheBackKeyOnTheUnfinishedFirstLevelOffersToQuitTheApp(string button, bool quits)
    {
        Game game = Start("1");
        // On level 1, not yet won, the back key offers to quit the app instead of pausing, so
        // timeScale stays at 1.
        Input.PressKey(KeyCode.Escape);
        Play.Wait(0.6f);
        Assert.Equal(new[] { "QuitAppPopup" }, Popups());
        Assert.Equal(1, Time.timeScale);
        Play.Call("ModalPopupQuitApp", button);
        // Yes requests a quit and leaves the popup open; No closes it. Either way, play is still
        // running one second later.
        Assert.Equal(quits, EngineLoop.QuitRequested);
        Assert.Equal(quits ? 1 : 0, Popups().Length);
        Play.Wait(1f);
        Assert.Equal(Game.State.PLAYING, game.state);
    }

    [Fact]
    public void WinningTheLastLevelShowsTheOutroAndATapReturnsToTheMap()
    {
        Game game = Start(Game.LASTLEVEL_WIN_OUTRO.ToString());
        WinLevel(game);
        // After the last level, Next stays in the game scene to show the outro image; the level's
        // win is saved under "200".
        Play.Call("ModalPopupEndScreen", "OnClickHandlerNextLevel");
        Play.Wait(1f);
        Assert.Equal("Game", Play.Scene);
        Assert.True(Play.Find<LevelUI>().outroImage.gameObject.activeSelf);
        Assert.Equal(MatchStatus.Won, Get<LevelStateModel>().GetLevel("200").status);
        // Tapping the outro leaves for the map.
        Play.Call("LevelUI", "OnClickOutro");
        Play.WaitUntil(() => Play.Scene == "Map", 5f);
        Assert.Equal("Map", Play.Scene);
    }
}
