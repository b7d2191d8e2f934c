/*
 * Drives the game's social features through the Play harness, with assertions on views, currency,
 * requests and files. Each test calls Boot first, which can seed a social.json file under
 * Application.persistentDataPath, answers the age gate in PlayerPrefs and waits for the start
 * screen. The test then opens a view either with Place or by adding a modal handle to
 * IModalityManager and dispatching its started signal. State is shared through PlayerPrefs, the
 * models fetched with Get, and files under the persistent data path, so Boot must come before any
 * of them is touched.
 */
using System.IO;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;
using static Play;

public class SocialTests
{

    /// <summary>Boots to the start screen with the age gate answered; social.json (if given) stands in for the network.</summary>
    private static void Boot(int socialAllowed = 1, string social = null)
    {
        Play.Boot();
        // With a null social argument no file is written, and the friends and requests come from
        // whatever state Play.Boot leaves.
        if (social != null)
        {
            // The file is written before the wait below, so it is already in place when a test
            // later logs in or opens a popup.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "social.json"), social);
        }
        // Sets the age answer and social permission straight in PlayerPrefs instead of going
        // through the age wheel; passing 0 for socialAllowed gives the state the under-thirteen
        // test checks.
        PlayerPrefs.SetInt("isAgePromptAnswered", 1);
        PlayerPrefs.SetInt("isSocialNetworkAllowed", socialAllowed);
        // StartTests expects the bar to be full and Tap to Play shown after 1.6 seconds, so two
        // seconds leaves the start screen settled.
        Play.Wait(2f);
    }

    /// <summary>A small view, created where the map would hold it.</summary>
    private static GameObject Place(string path)
    {
        GameObject view = Object.Instantiate(Resources.Load<GameObject>(path));
        // Running one frame lets the view's first-frame setup run before the caller inspects it.
        EngineLoop.RunFrames(1);
        return view;
    }

    /// <summary>
    /// Marks a level as cleared by appending one LEVEL_STARS state entry worth 1 and writing the
    /// level back. Calling it twice appends a second entry rather than replacing the first.
    /// </summary>
    private static void FinishLevel(int number)
    {
        LevelStateModel levels = Get<LevelStateModel>();
        LevelStateData level = levels.GetLevel(number.ToString());
        level.progress.Add(new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), 1));
        levels.SetLevel(level);
    }

    [Fact]
    public void LogInShowsTheMarkAfterThePermissionPopupAndPromptOpenAtTheirLevelsAndRewardsOnce()
    {
        Boot();
        GeneralParameterConfigModel config = Get<GeneralParameterConfigModel>();
        FinishLevel(config.GetInt("ShowFaceBookRequestForPermissionAfterLevel", 0));
        Place("Prefabs/Social/FaceBoookPermissionManager");
        Assert.Equal("Prefabs/Facebook/ModalFacebookPermissionPopup", TopPopup);
        Play.Call("ModalFacebookPermissionPopup", "OnNOBtnClicked");
        Play.Wait(0.5f);
        Assert.Null(TopPopup);
        // Declining the popup closes it and still records in PlayerPrefs that it was shown.
        Assert.Equal(1, PlayerPrefs.GetInt("popUpDisplayed"));

        Place("Prefabs/Social/PromptManager");
        // No map scene is loaded, so a holder with an empty shop image list is built by hand and
        // given to ItemServices before the prompt is dispatched.
        MapImagesHolder holder = new GameObject("MapImagesHolder").AddComponent<MapImagesHolder>();
        holder.shopImages = new System.Collections.Generic.List<UnityEngine.UI.Image>();
        Get<ItemServices>().mapImagesHolder = holder;
        int spawnPoint = config.GetInt("FBPanelSpawnPoint_1", 0);
        Get<ShowPromptPanel>().Dispatch(spawnPoint + 1);
        Assert.Null(TopPopup);
        Get<ShowPromptPanel>().Dispatch(spawnPoint);
        Assert.Equal("Prefabs/Popup/Map/PromptPopup", TopPopup);
        Assert.Equal("x100", Play.Find<ModalPopupPrompt>().rewardSoftCurrencyNumberText.text);

        FacebookButtonLogin button = Place("Prefabs/Social/FacebookButtonLogin").GetComponent<FacebookButtonLogin>();
        Assert.False(button.FBCheckIcon.activeSelf);
        CurrencyStateModel currency = Get<CurrencyStateModel>();
        int coins = currency.GetCurrencyAmount(Currency.SOFT);
        Play.Call("ModalPopupPrompt", "OnFacebookButtonClick");
        Play.Wait(0.5f);
        Assert.Null(TopPopup);
        Assert.True(Get<MapStateModel>().FBShowedAtLevel(spawnPoint));
        Assert.True(button.FBCheckIcon.activeSelf);
        Assert.True(Get<GeneralServices>().FacebookIsLoggedInAndVerified());
        Assert.Equal(coins + 100, currency.GetCurrencyAmount(Currency.SOFT));
        Assert.True(Get<InventoryStateModel>().HasItem("FbConnect"));

        // A second login plus a direct call to GiveTheFbRewardsToPlayer leave the balance at coins
        // + 100, so the reward is paid once.
        Play.Call("FacebookButtonLogin", "Login");
        Get<GeneralServices>().GiveTheFbRewardsToPlayer();
        Assert.Equal(coins + 100, currency.GetCurrencyAmount(Currency.SOFT));
    }

    /// <summary>
    /// Ann has maxLevel 2 and 900 under "0". Bob has maxLevel 0 with 300 under "0" and 50 under
    /// "1". Cy has neither field. Three friends give one full pair row plus a row holding Cy and
    /// the invite slot.
    /// </summary>
    private const string Friends = "{ \"friends\": [ { \"id\": \"ann\", \"name\": \"Ann\", \"maxLevel\": 2, \"scores\": { \"0\": 900 } },"
        + " { \"id\": \"bob\", \"name\": \"Bob\", \"maxLevel\": 0, \"scores\": { \"0\": 300, \"1\": 50 } }, { \"id\": \"cy\", \"name\": \"Cy\" } ] }";

    [Fact]
    public void AskForLivesListsFriendsInPairsWithAnInviteSlotAndAsksTheChosenOnes()
    {
        Boot(1, Friends);
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/AskForLivesPopup"), true, true);
        Get<AskForLivesPopupModalStarted>().Dispatch();
        AskForLivesView view = Play.Find<AskForLivesView>();
        Assert.True(view.notConnectedPanel.activeSelf);
        Play.Call("FacebookButtonLogin", "Login");

        Assert.True(view.connectedPanel.activeSelf);
        Transform list = view.parent.transform;
        // Three friends make two rows: Ann with Bob, then Cy alone.
        Assert.Equal(2, list.childCount);
        TwoFriendsElementControl second = list.GetChild(1).GetComponent<TwoFriendsElementControl>();
        TwoFriendsElementControl first = list.GetChild(0).GetComponent<TwoFriendsElementControl>();
        Assert.Equal("Ann Bob", first.friend1.name.text + " " + first.friend2.name.text);
        Assert.Equal("Cy", second.friend1.name.text);
        // Cy's row has no partner, so its second friend slot is hidden.
        Assert.False(second.friend2.gameObject.activeSelf);
        // The invite sits as the last child of Cy's row, with its label text on that object's
        // second child.
        Transform invite = second.transform.GetChild(second.transform.childCount - 1);
        Assert.Equal(GameLocalization.Get("commonInviteToFriendsButtonLabel"), invite.GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(view.selectAllToggle.isOn);

        // The toggle is switched off first and the click handler is then called directly, as a tap
        // would do both.
        second.friend1.toggle.isOn = false;
        second.friend1.OnClickHandlerSelectClicked();
        Assert.False(view.selectAllToggle.isOn);
        Play.Call("AskForLivesView", "OnClickHandlerSend");
        Play.Wait(0.1f);
        Assert.Null(TopPopup);
        // Only Sent askFor requests are kept, in stored order: the deselected Cy is left out,
        // leaving ann then bob.
        string[] asked = Get<RequestStateModel>().GetAllSharedState().Where(r => r.type == RequestType.askFor && r.status == RequestStatus.Sent).Select(r => r.receiver).ToArray();
        Assert.Equal(new[] { "ann", "bob" }, asked);
        // The request is also expected to be written to requests.json under the persistent data
        // path.
        Assert.Contains("\"askFor\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "requests.json")));
    }

    // The player's own id among the friends is skipped without breaking the pairs.
    [Theory]
    [InlineData("{ \"friends\": [ { \"id\": \"ann\", \"name\": \"Ann\" }, { \"id\": \"bob\", \"name\": \"Bob\" } ] }")]
    [InlineData("{ \"friends\": [ { \"id\": \"ann\", \"name\": \"Ann\" }, { \"id\": \"local-player\", \"name\": \"Me\" }, { \"id\": \"bob\", \"name\": \"Bob\" } ] }")]
    public void AskForLivesWithAnEvenCountAddsTheInviteAsARowOfItsOwn(string social)
    {
        Boot(1, social);
        // The test logs in through the service before the popup opens, so the view starts
        // connected, unlike the button login in the test above.
        Get<ISocialNetworkService>().Login();
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/AskForLivesPopup"), true, true);
        Get<AskForLivesPopupModalStarted>().Dispatch();
        Transform list = Play.Find<AskForLivesView>().parent.transform;
        Assert.Equal(2, list.childCount);
        TwoFriendsElementControl pair = list.GetChild(0).GetComponent<TwoFriendsElementControl>();
        Assert.True(pair.friend2.gameObject.activeSelf);
        Assert.Equal("Ann Bob", pair.friend1.name.text + " " + pair.friend2.name.text);
        // With two visible friends the pair row is full, so the invite becomes its own second row,
        // named with the FBInviteElement prefix.
        Assert.StartsWith("FBInviteElement", list.GetChild(1).name);
    }

    [Fact]
    public void LevelLeaderboardListsFriendsWhoReachedTheLevelWithThePlayerAndGiftsALifeFromARow()
    {
        Boot(1, Friends);
        LevelStateModel levels = Get<LevelStateModel>();
        LevelStateData first = levels.GetLevel("1");
        // The player's 500 on level "1" places Me between Ann's 900 and Bob's 300, giving ranks 1
        // to 3.
        first.score = 500;
        levels.SetLevel(first);
        LevelFriendsLeaderboardView view = Place("Prefabs/Social/LevelFriendsLeaderboard").GetComponent<LevelFriendsLeaderboardView>();
        // Index 0 shows level "1" here: the player's row carries the score stored under that key.
        view.CheckLoginAndShowleaderboard(0);
        Assert.True(view.notConnectedPanel.activeSelf);
        Play.Call("FacebookButtonLogin", "Login");

        FBFriendListElement[] rows = view.parent.GetComponentsInChildren<FBFriendListElement>();
        Assert.Equal(new[] { "1 Ann 900", "2 Me 500", "3 Bob 300" }, rows.Select(r => r.rank.text + " " + r.name.text + " " + r.score.text).ToArray());
        // The player's own row, second in rank, shows no gift button.
        Assert.False(rows[1].rewardButton.gameObject.activeSelf);
        // Gifting from Bob's row hides its button and leaves exactly one Sent request, a gift to
        // bob.
        rows[2].OnClickHandlerRewardButton();
        Assert.False(rows[2].rewardButton.gameObject.activeSelf);
        RequestStateData gift = Get<RequestStateModel>().GetAllSharedState().Single(r => r.status == RequestStatus.Sent);
        Assert.Equal("bob gift", gift.receiver + " " + gift.type);

        view.CheckLoginAndShowleaderboard(1);
        EngineLoop.RunFrames(1);
        // At index 1 only the player is listed, although Bob has a score under "1" and Ann's
        // maxLevel is 2.
        Assert.Equal(new[] { "Me" }, view.parent.GetComponentsInChildren<FBFriendListElement>().Select(r => r.name.text).ToArray());

        // The pre-level popup's friends part lists the same rows.
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/PreLevelPopup"));
        Get<PreLevelPopupModalStarted>().Dispatch(0);
        Play.Wait(0.5f);
        Assert.Equal(new[] { "Ann", "Me", "Bob" }, Play.Find<ModalPopupPreLevel>().levelFriendsLeaderboardView.parent.GetComponentsInChildren<FBFriendListElement>().Select(r => r.name.text));
    }

    [Fact]
    public void InboxCountsListsByTabAcceptsALifeAndPaysAReadPrize()
    {
        // The Replace swaps the closing of the friends array for a requests array. r3 is addressed
        // to dan, and the counter expects 2, so only r1 and r2 count.
        Boot(1, Friends.Replace("] }", "], \"requests\": [ { \"id\": \"r1\", \"sender\": \"ann\", \"type\": \"askFor\" },"
            + " { \"id\": \"r2\", \"sender\": \"bob\", \"type\": \"gift\" }, { \"id\": \"r3\", \"sender\": \"cy\", \"receiver\": \"dan\" } ] }"));
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "events.json"), "[ { \"id\": \"springCup\", \"score\": 120 } ]");
        ReceivedRequestExtendedView counter = Place("Prefabs/Social/MessagesCounter").GetComponent<ReceivedRequestExtendedView>();
        Assert.Equal("2", counter.counterText.text);

        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/MessagePopup"));
        Get<MessagesPopupModalStarted>().Dispatch();
        Play.Wait(0.5f);
        ModalPopupMessage inbox = Play.Find<ModalPopupMessage>();
        MessageAndPrizeItem[] messages = inbox.contentMessage.GetComponentsInChildren<MessageAndPrizeItem>();
        Assert.Equal(new[] { "Ann asks you for a life.", "Bob sent you a life." }, messages.Select(m => m.messageText.text).ToArray());
        Assert.False(inbox.contentPrizes.gameObject.activeSelf);

        EnergySystemService energy = Get<EnergySystemService>();
        // One life is spent before the count is read, so accepting Bob's gift is expected to raise
        // it by exactly one.
        energy.ConsumeEnergy(1);
        int lives = energy.EnergyAmount;
        messages[1].OnClickHandlerAcceptEnergy();
        Assert.Equal(lives + 1, energy.EnergyAmount);
        Assert.Equal("1", counter.counterText.text);

        // Answering Ann's request sends her a gift and brings the counter from 1 to 0; the Sent
        // request is checked on the next line.
        messages[0].OnClickHandlerSendEnergy();
        Assert.Equal("0", counter.counterText.text);
        Assert.Equal("ann gift", Get<RequestStateModel>().GetAllSharedState().Where(r => r.status == RequestStatus.Sent).Select(r => r.receiver + " " + r.type).Single());
        EngineLoop.RunFrames(1);
        // After a frame both handled messages are gone from the list.
        Assert.Empty(inbox.contentMessage.GetComponentsInChildren<MessageAndPrizeItem>());

        Play.Call("ModalPopupMessage", "OnClickHandlerPrizes");
        MessageAndPrizeItem prize = inbox.contentPrizes.GetComponentsInChildren<MessageAndPrizeItem>().Single();
        Assert.Equal("The \"Spring Cup\" has ended!", prize.messageText.text);
        int coins = Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT);
        prize.OnClickHandlerOpenMessage();
        Assert.Equal("Prefabs/Popup/Map/ReadMessagePopup", TopPopup);
        ModalPopupReadMessage read = Play.Find<ModalPopupReadMessage>();
        Assert.Equal("x1000", read.rewardCoinText.text);
        // The 1000 coins are paid when the read popup opens, not on close, and the ended event is
        // cleared at the same point.
        Assert.Equal(coins + 1000, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.Empty(Get<EventSystemService>().GetEndedEvents());
        Play.Call("ModalPopupReadMessage", "OnClickHandlerClose");
        Play.Wait(0.5f);
        // Closing the read popup returns to the message popup beneath it.
        Assert.Equal("Prefabs/Popup/Map/MessagePopup", TopPopup);
    }

    [Fact]
    public void UnderThirteenTheAskFriendsButtonAndTheFriendsLeaderboardStayOff()
    {
        // Passing 0 stores the social permission as off.
        Boot(0, Friends);
        // One life is spent before the more-lives popup opens.
        Get<EnergySystemService>().ConsumeEnergy(1);
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/GetMoreLivesPopup"));
        Get<GetMoreLivesPopupModalStarted>().Dispatch();
        Assert.False(Play.Find<ModalPopupGetMoreLives>().fbButton.gameObject.activeSelf);
        Play.Call("ModalPopupGetMoreLives", "OnClickHandlerAskForLives");
        // The ask action opens nothing, so the more-lives popup stays on top.
        Assert.Equal("Prefabs/Popup/Map/GetMoreLivesPopup", TopPopup);

        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/PreLevelPopup"));
        Get<PreLevelPopupModalStarted>().Dispatch(0);
        Play.Wait(0.5f);
        Assert.False(Play.Find<ModalPopupPreLevel>().bottomPart.gameObject.activeSelf);
    }
}
