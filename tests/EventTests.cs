/*
 * Drives the game's event feature from end to end. Each test boots to the start screen, places the
 * map's events button with its tutorial piece, calls the handlers that the UI buttons would call,
 * and then checks the popup on top, the texts, the models and the saved events.json. The tests
 * cover the button's four states (available, registered, offline, ended) and signing up with a
 * name. They also cover the event popup with its prizes and a leaderboard built from a social.json
 * of other players, the prize message when an event ends, and an event level whose meals add to
 * the event score.
 */
using System;
using System.IO;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;
using static Play;

public class EventTests
{

    /// <summary>Boots to the start screen with the age gate answered; social.json (if given) stands in for the game server's other players.</summary>
    private static void Boot(string social = null)
    {
        Play.Boot();
        if (social != null)
        {
            // Both the file and the age-gate flag are in place before the two-second wait during
            // which the game boots.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "social.json"), social);
        }
        PlayerPrefs.SetInt("isAgePromptAnswered", 1);
        Play.Wait(2f);
    }

    /// <summary>The map's events button, with the map tutorial part that shows or hides it.</summary>
    private static GameObject Place(string path)
    {
        // Only the events button is under test here; the tutorial's daily-reward slot gets an
        // empty object that has a RectTransform.
        GameObject view = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(path));
        TutorialMapUI tutorial = new GameObject("TutorialMap").AddComponent<TutorialMapUI>();
        tutorial.EventButton = view;
        tutorial.DailyRewardButton = new GameObject("DailyRewardButton", typeof(RectTransform));
        view.GetComponent<EventRequestExtendedView>().mapTutorial = tutorial;
        // One frame lets the new objects run their first update before the caller reads the
        // button's text or active state.
        EngineLoop.RunFrames(1);
        return view;
    }

    /// <summary>A tap on the button an SDK view listens to.</summary>
    private static void Tap(UnityEngine.UI.Button button)
    {
        // The onClick event is raised directly, and then one frame runs so that whatever the
        // listener opens can settle.
        button.onClick.Invoke();
        EngineLoop.RunFrames(1);
    }

    private static void CloseWith(string type)
    {
        // The close handler is called on the popup of the named type, the test waits half a second
        // for it to leave, and nothing may remain on top.
        Play.Call(type, "OnClickHandlerClose");
        Play.Wait(0.5f);
        Assert.Null(TopPopup);
    }

    [Fact]
    public void TheEventsButtonShowsItsStateAndOpensThePopupOfThatState()
    {
        Boot();
        EventRequestExtendedView button = Place("Prefabs/Events/EventsButton").GetComponent<EventRequestExtendedView>();
        // With no registration yet, the button reads "Available" and opens the available-events
        // popup.
        Assert.Equal("Available", button.timerText.text);
        Play.Call("EventRequestExtendedView", "OnClick");
        Assert.Equal("GamePopups/AvailableEventsPopup", TopPopup);
        CloseWith("ModalPopupEventAvailableEvents");

        // Once registered, the timer shows whole days, for example "12 Days", and the popup leads
        // on to the leaderboard.
        Get<EventSystemService>().RegisterToEvent("lasagnaCup");
        EngineLoop.RunFrames(1);
        Assert.Matches("^[0-9]+ Days$", button.timerText.text);
        Play.Call("EventRequestExtendedView", "OnClick");
        Assert.Equal("GamePopups/AvailableEventsPopup", TopPopup);
        Play.Call("ModalPopupEventAvailableEvents", "OnClickHandlerLeaderboardsButton");
        Assert.Equal("GamePopups/EventLeaderboardPopup", TopPopup);
        // The finally block clears LASAGNA_OFFLINE even when an assert fails, so the tests that
        // follow run online.
        try
        {
            Environment.SetEnvironmentVariable("LASAGNA_OFFLINE", "1");
            // A second button placed while offline starts inactive; the first button, placed
            // online, stays on screen and is the one clicked below.
            Assert.False(Place("Prefabs/Events/EventsButton").activeSelf);
            Play.Call("ModalPopupEventLeaderboard", "OnClickHandlerGoEvent");
            Assert.Equal("GamePopups/ShowNotConnectedPopup", TopPopup);
            Assert.NotNull(Play.Find<ModalPopupEventNotConnected>());
            // The not-connected popup is cleared with CloseAllModals so that the next click starts
            // with nothing open.
            Get<IModalityManager>().CloseAllModals();
            Play.Call("EventRequestExtendedView", "OnClick");
            Assert.Equal("GamePopups/EventNotConnectedPopup", TopPopup);
            CloseWith("ModalPopupEventNotConnected");
        }
        finally
        {
            Environment.SetEnvironmentVariable("LASAGNA_OFFLINE", null);
        }

        // Moving the registered event's end to a day ago ends it, and on the next frame the button
        // reads "Not available" and leads to the no-events popup.
        Get<EventConfigModel>().GetConfig("lasagnaCup").endTime = DateTime.Now.AddDays(-1);
        EngineLoop.RunFrames(1);
        Assert.Equal("Not available", button.timerText.text);
        Play.Call("EventRequestExtendedView", "OnClick");
        Assert.Equal("GamePopups/NoEventsPopup", TopPopup);
        Assert.Equal("There are no events right now. Check back soon!", Play.Find<ModalPopupEventNoEvents>().desc.text);
        CloseWith("ModalPopupEventNoEvents");
    }

    [Fact]
    public void SigningUpRefusesAnEmptyNameThenRegistersWithTheNameAndStartsAnEventLevel()
    {
        Boot();
        Place("Prefabs/Events/EventsButton");
        Play.Call("EventRequestExtendedView", "OnClick");
        // The available-event view's own Button is tapped through its onClick, just as a player's
        // tap would be.
        UnityEngine.UI.Button go = Play.Find<EventAvailableExtendedView>().GetComponent<UnityEngine.UI.Button>();
        Tap(go);
        Assert.Equal("GamePopups/EnterEventNamePopup", TopPopup);
        ModalPopupEnterEventName popup = Play.Find<ModalPopupEnterEventName>();
        // The suggested name is letters followed by three digits, for example "Chef123"; clearing
        // it and confirming is refused.
        Assert.Matches("^[A-Za-z]+[0-9]{3}$", popup.inputField.text);
        popup.inputField.text = "";
        Play.Call("ModalPopupEnterEventName", "OnClick");
        // An empty name goes back to the available-events popup and registers nothing.
        Assert.Equal("GamePopups/AvailableEventsPopup", TopPopup);
        Assert.Empty(Get<EventSystemService>().GetCurrentEvents());

        Tap(go);
        Play.Find<ModalPopupEnterEventName>().inputField.text = "Chef Ann";
        Play.Call("ModalPopupEnterEventName", "OnClick");
        // A real name is saved as the player's name, registers lasagnaCup in the model and in
        // events.json, turns event mode on and sets the level to "201". Three seconds later the
        // game scene is running.
        Assert.Equal("Chef Ann", Get<SocialStateModel>().GetPlayerName());
        Assert.Equal("lasagnaCup", Get<EventSystemService>().GetCurrentEvents().Single().id);
        Assert.Contains("\"lasagnaCup\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "events.json")));
        Assert.True(EventModeGlobalVars.isLevelEventMode);
        Assert.Equal("201", Get<MatchStateModel>().GetLevel());
        Play.Wait(3f);
        Assert.Equal("Game", Play.Scene);
    }

    [Fact]
    public void TheEventPopupShowsTheEventItsPrizesMyScoreRankAndTimeAndTheLeaderboardMeAndTheTop()
    {
        // Player i of ten scores 1100 - 100·i, so P1 has 1000, P6 has 500, P7 has 400 and P10 has
        // 100; my 450 lies between P6 and P7, which puts me at rank 7.
        string players = string.Join(", ", Enumerable.Range(1, 10).Select(i => "{ \"playerId\": " + i + ", \"playerName\": \"P" + i + "\", \"score\": " + (1100 - 100 * i) + " }"));
        Boot("{ \"eventPlayers\": { \"lasagnaCup\": [ " + players + " ] } }");
        // The name and the score are set before the button is placed, so the popup opens with them
        // already in place.
        Get<SocialStateModel>().SetPlayerName("Chef");
        Get<EventSystemService>().UpdateEventScore("lasagnaCup", 450);
        Place("Prefabs/Events/EventsButton");
        Play.Call("EventRequestExtendedView", "OnClick");
        ModalPopupEventAvailableEvents popup = Play.Find<ModalPopupEventAvailableEvents>();
        Assert.Equal("Lasagna Cup", popup.titleOnImage.text);
        Assert.Equal("1,000 COINS", popup.descOnImage.text);
        // Each tier reads as its place text plus the first or second reward text, depending on
        // firstPrizeSet. The fourth tier has both texts empty, so its string is a single space.
        Assert.Equal(new[] { "Top 3 +1", "Top 10 200", "Top 50 50", " " }, popup.tiers.Take(4).Select(t => t.topPlaceTierText.text + " " + (t.firstPrizeSet ? t.tierRewardText.text : t.tierReward2Text.text)));
        Assert.Equal("450 7", popup.eventYourScore.text + " " + popup.eventYourRank.text);
        Assert.Matches("^[0-9]+ Days$", Play.Find<EventAvailableExtendedView>().eventCounter.text);

        Play.Call("ModalPopupEventAvailableEvents", "OnClickHandlerLeaderboardsButton");
        Transform list = Play.Find<ModalPopupEventLeaderboard>().parent.transform;
        EventLeaderboardItem[] rows = list.GetComponentsInChildren<EventLeaderboardItem>();
        // The leaderboard opens around me: ten rows ranked 2 to 11 of the eleven players.
        Assert.Equal(Enumerable.Range(2, 10).Select(r => r.ToString()), rows.Select(r => r.rank.text));
        // My row is the only one with the orange background; the Color32 is cast to Color so that
        // it compares with the Image's float color.
        EventLeaderboardItem me = rows.Single(r => r.background.color == (Color)new Color32(255, 192, 0, 255));
        Assert.Equal("7 Chef 450", me.rank.text + " " + me.name.text + " " + me.score.text);
        // The Top button scrolls to rank 1, which is P1 with 1,000 printed with a thousands
        // separator. The list then holds 11 children, the same number as the ten players plus me.
        Play.Call("ModalPopupEventLeaderboard", "OnClickHandlerTop");
        Assert.Equal("1 P1 1,000", string.Join(" ", list.GetComponentsInChildren<EventLeaderboardItem>().Select(r => r.rank.text + " " + r.name.text + " " + r.score.text).First()));
        Assert.Equal(11, list.childCount);
    }

    /// <summary>Spring Cup's prizes: 1,000 coins for rank 1, a premium box for ranks 2 and 3, nothing below.</summary>
    [Theory]
    [InlineData(1, 1)]
    [InlineData(3, 0)]
    public void AtTheEventsEndItsMessagePaysThePrizeOfMyRankOnce(int playersAhead, int boxes)
    {
        // Each of the playersAhead players scores 900, above my 120, so my rank is playersAhead +
        // 1. One ahead gives rank 2 and a premium box; three ahead gives rank 4 and nothing.
        string players = string.Join(", ", Enumerable.Range(1, playersAhead).Select(i => "{ \"playerId\": " + i + ", \"score\": 900 }"));
        Boot("{ \"eventPlayers\": { \"springCup\": [ " + players + " ] } }");
        // springCup is written straight into events.json as one of my events with a score, so it
        // is there when the message popup looks for ended events.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "events.json"), "[ { \"id\": \"springCup\", \"score\": 120 } ]");
        // The message popup is opened through the modality manager and its started signal is sent,
        // in that order, before its prizes tab is clicked.
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/MessagePopup"));
        Get<MessagesPopupModalStarted>().Dispatch();
        Play.Wait(0.5f);
        Play.Call("ModalPopupMessage", "OnClickHandlerPrizes");
        MessageAndPrizeItem prize = Play.Find<ModalPopupMessage>().contentPrizes.GetComponentsInChildren<MessageAndPrizeItem>().Single();
        // The coins are read before the message is opened, so the final check can show that this
        // prize adds no coins.
        int coins = Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT);
        prize.OnClickHandlerOpenMessage();

        ModalPopupReadMessage read = Play.Find<ModalPopupReadMessage>();
        Assert.Equal("The \"Spring Cup\" has ended!", read.messageText.text);
        Assert.False(read.coinReward.activeSelf);
        Assert.Equal(boxes > 0, read.boxReward.activeSelf);
        Assert.Equal(boxes, Get<InventoryStateModel>().GetQuantity("MysteryBoxPremium"));
        Assert.Equal(coins, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        // Reading the message pays out once: no ended event remains, and events.json marks the
        // event as concluded.
        Assert.Empty(Get<EventSystemService>().GetEndedEvents());
        Assert.Contains("\"concluded\": true", File.ReadAllText(Path.Combine(Application.persistentDataPath, "events.json")));
    }

    [Fact]
    public void GoOnTheCurrentEventPlaysAnEventLevelOnHungerThatMealsRefillAddsItsMealsToMyEventScoreAndTheMapReopensThePopup()
    {
        Boot();
        // A score of 450 is set first, so the level's meals must add to 450 and not start again
        // from zero.
        Get<EventSystemService>().UpdateEventScore("lasagnaCup", 450);
        Place("Prefabs/Events/EventsButton");
        Play.Call("EventRequestExtendedView", "OnClick");
        Tap(Play.Find<EventAvailableExtendedView>().GetComponent<UnityEngine.UI.Button>());
        // Tapping go on an event the player already has opens no further popup; it turns event
        // mode on and loads the level.
        Assert.Null(TopPopup);
        Assert.True(EventModeGlobalVars.isLevelEventMode);
        Play.Wait(6f);
        Game game = Game.game;
        Assert.Equal(GameDefinitions.GameModes.EVENT_MODE, game.level.gameMode);
        Assert.Equal(Game.State.PLAYING, game.state);

        // A meal as in the level tests: hold on the first seat; each meal refills the hunger timer.
        Input.Press(new Vector2(-3, 0));
        // hunger keeps the time left from just before the frame in which the first meal lands. The
        // loop stops after 150 frames even if no meal is eaten.
        float hunger = game.levelTimeLeft;
        for (int frame = 0; frame < 150 && game.mealsEaten == 0; frame++)
        {
            hunger = game.levelTimeLeft;
            EngineLoop.RunFrames(1);
        }
        // Within the frame's own tick.
        Assert.Equal(System.Math.Min(hunger + 5f, game.levelTotalTime), game.levelTimeLeft, EngineLoop.FrameStep);
        Input.Release();
        // Low on hunger, the hunger bar blinks red.
        UnityEngine.UI.Image bar = Play.Find<LevelUI>().hungerBar.GetComponent<UnityEngine.UI.Image>();
        // The wait is bounded by the hunger time that remains, since the blinking has to start
        // before hunger runs out.
        Play.WaitUntil(() => bar.color == Color.red, game.levelTimeLeft);
        Assert.Equal(Color.red, bar.color);
        Play.Wait(game.levelTimeLeft + 2f);
        // Hunger ran out: the revive offer; its countdown runs out unanswered.
        Assert.Equal(Game.State.WAITING_FOR_REVIVE, game.state);
        // The revive offer's countdown is polled once a second, for at most 20 seconds, until the
        // end screen shows.
        for (int second = 0; second < 20 && game.state != Game.State.SHOWING_ENDSCREEN; second++)
        {
            Play.Wait(1f);
        }
        Assert.Equal(Game.State.SHOWING_ENDSCREEN, game.state);
        // The event score in the model and in events.json is 450 plus the meals eaten, so two
        // meals give 452.
        Assert.Equal(450 + game.mealsEaten, Get<EventSystemService>().GetCurrentEvents().Single().score);
        Assert.Contains("\"score\": " + (450 + game.mealsEaten), File.ReadAllText(Path.Combine(Application.persistentDataPath, "events.json")));

        // Back on the map, the event popup opens again.
        Play.Call("ModalPopupEndScreen", "OnClickHandlerExit");
        // The test waits up to 5 seconds for the map scene and a popup on it; event mode must be
        // off by then.
        Play.WaitUntil(() => Play.Scene == "Map" && TopPopup != null, 5f);
        Assert.Equal("GamePopups/AvailableEventsPopup", TopPopup);
        Assert.False(EventModeGlobalVars.isLevelEventMode);
    }
}
