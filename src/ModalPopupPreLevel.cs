/*
 * Shows the pre-level popup for one map level and, when asked, starts that level's match. When the
 * modal-started signal delivers a level index, the popup looks up the level in the "Default" map
 * config and fills the title, stars, goal text and objective. It also fills the not-connected
 * reward strip and the friends leaderboard, then plays the in animation, and the in-finished
 * signal makes the buttons interactable. Start and close both set needStartMatch and play the out
 * animation. When the out-finished signal arrives, the popup returns reward images, closes its
 * modal and, only after start, begins the match and loads the level.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using DG.Tweening;
using TabTale.Plugins.Ads;
using TabTale;
using Stores.Requests;

public class ModalPopupPreLevel : GameView
{
    public Image star1, star2, star3;
    public Image lights;
    public Text goalScore;
    public Text objective1Text;
    public Image objective1Image;
    public Text objective2Text;
    public Image objective2Image;
    public Sprite modeBasicSprite;
    public Sprite modeAngerManagmentSprite;
    public Sprite modeBellyRumbleSprite;
    public Sprite modeFirstToFinishSprite;
    public Sprite modeNoWhereToRunSprite;
    public Sprite modeRiotSprite;
    public Sprite starOn;
    public Sprite starOff;
    public Text title;
    public Animator animator;
    public Button startButton;
    public Button closeButton;
    public RectTransform bottomPart;
    public LevelFriendsLeaderboardView levelFriendsLeaderboardView;
    public NotConnectedPart notConnectedPart;
    public Text goalLabelText;
    public Text startButtonText;
    public Text inviteFriendsText;
    public Text connectText;

    //Inject
    [Inject]
    public PreLevelPopupModalStarted preLevelPopupModalStarted { get; set; }
    //Inject
    [Inject]
    public PreLevelPopupAnimationInFinished preLevelPopupAnimationInFinished { get; set; }
    //Inject
    [Inject]
    public PreLevelPopupAnimationOutFinished preLevelPopupAnimationOutFinished { get; set; }
    //Inject
    [Inject]
    public MapConfigModel mapConfigModel { get; set; }
    //Inject
    [Inject]
    public LevelConfigModel levelConfigModel { get; set; }
    //Inject
    [Inject]
    public MatchStateModel matchStateModel { get; set; }
    //Inject
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    //Inject
    [Inject]
    public LevelStateModel levelStateModel { get; set; }
    //Inject
    [Inject]
    public GeneralParameterConfigModel generalParameterConfig { get; set; }

    //Inject
    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    
    
    
    private MapConfigData mapConfigData;
    private LevelConfigData levelConfigData;

    /// <summary>
    /// Lit stars are shown at 1.35 scale and unlit stars at 1.8, chosen per star in FillPopup.
    /// </summary>
    private Vector3 scaleUpVectorStars = new Vector3(1.35f, 1.35f, 1.35f); 
    private Vector3 scaleUpVectorStarsGrey = new Vector3(1.8f, 1.8f, 1.8f); 

	/// <summary>
	/// Written by the start and close handlers and read only when the out animation finishes, to
	/// decide whether a match is launched.
	/// </summary>
	private bool needStartMatch;

    private int levelIndex;
    /// <summary>
    /// Level name resolved from the map config when the popup is started; it is passed to
    /// StartMatchInLevel after the out animation.
    /// </summary>
    private string levelName;
    private float popupHeight;

    /// <summary>
    /// Localized fragments cached by Translate and joined into the title and goal strings in
    /// FillPopup; they stay empty until Translate runs.
    /// </summary>
    string preLevelGoalScorePart1ForZeroStars = string.Empty;
    string preLevelGoalScorePart1 = string.Empty;
    string preLevelGoalScorePart2 = string.Empty;
    string preLevelBigTitlePart1 = string.Empty;
    string preLevelBigTitlePart2 = string.Empty;

    /// <summary>
    /// Caches the fragments that FillPopup joins later and writes the fixed labels straight into
    /// their Text components.
    /// </summary>
    private void Translate()
    {

        preLevelBigTitlePart1 = GameLocalization.Get("preLevelBigTitlePart1");
        preLevelBigTitlePart2 = GameLocalization.Get("preLevelBigTitlePart2");
        preLevelGoalScorePart1ForZeroStars = GameLocalization.Get("preLevelGoalScorePart1ForZeroStars");
        preLevelGoalScorePart1 = GameLocalization.Get("preLevelGoalScorePart1");
        preLevelGoalScorePart2 = GameLocalization.Get("preLevelGoalScorePart2");

        goalLabelText.text = GameLocalization.Get("preLevelGoalLabel");
        startButtonText.text = GameLocalization.Get("startButton");
        inviteFriendsText.text = GameLocalization.Get("inviteFriendsText");
        connectText.text = GameLocalization.Get("connectText");
    }

    protected override void Awake() 
    {
        base.Awake();
        //Subscribe events

        preLevelPopupModalStarted.AddListener(OnPreLevelPopupModalStarted);

        // Runs once per instance, just after the started listener is attached, so the fragments
        // are cached before the popup is filled.
        Translate();

    }

    protected override void Start()
	{
        // Reset so that only a press of the start button can launch a match.
        needStartMatch = false;

        preLevelPopupAnimationInFinished.AddListener(OnPopupAnimationInFinished);
        preLevelPopupAnimationOutFinished.AddListener(OnPopupAnimationOutFinished);


        // GetInt returns 0 when the key is unset, so a missing preference also hides the social
        // part. The popup is then shortened by 480 units to drop that space, e.g. 1400 becomes
        // 920.
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
        {
            bottomPart.gameObject.SetActive(false);
            popupHeight = gameObject.GetComponent<RectTransform>().GetHeight();
            popupHeight -= 480f; 
            gameObject.GetComponent<RectTransform>().SetHeight(popupHeight);
        }
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Drops the animation listeners added in Start; the started listener added in Awake is
        // removed on the next line.
        RemoveListeners();
        preLevelPopupModalStarted.RemoveListener(OnPreLevelPopupModalStarted);
    }



    private void RemoveListeners()
    {
        preLevelPopupAnimationInFinished.RemoveListener(OnPopupAnimationInFinished);
        preLevelPopupAnimationOutFinished.RemoveListener(OnPopupAnimationOutFinished);

    }

    /// <summary>
    /// A null level config only logs an error, and every UI element keeps its previous content.
    /// </summary>
    private void FillPopup(LevelConfigData levelData)
    {
        if(levelData != null)
        {
            // For level id 7 the title reads part1 + " 7 " + part2.
            title.text = preLevelBigTitlePart1 + " " + levelData.id + " " + preLevelBigTitlePart2;

            // stars
            GameElementData levelStarsData = levelStateModel.GetLevelProgress(levelData.id, Game.LevelProgress.LEVEL_STARS);
            // getting starss level
            int levelStars = levelStarsData.value;

            // changing picture
            star1.sprite = levelStars >= 1 ? starOn : starOff;
            // With 2 stars, star1 and star2 use starOn and star3 uses starOff; the scales below
            // follow the same thresholds.
            star2.sprite = levelStars >= 2 ? starOn : starOff;
            star3.sprite = levelStars >= 3 ? starOn : starOff;

            star1.gameObject.transform.localScale = levelStars >= 1 ? scaleUpVectorStars : scaleUpVectorStarsGrey; 
            star2.gameObject.transform.localScale = levelStars >= 2 ? scaleUpVectorStars : scaleUpVectorStarsGrey; 
            star3.gameObject.transform.localScale = levelStars >= 3 ? scaleUpVectorStars : scaleUpVectorStarsGrey; 

            // The lights are shown only for a full three-star result.
            lights.gameObject.SetActive(levelStars == 3 ? true : false);

            // goal score
			int scoreByMeal = generalParameterConfig.GetInt("scoreByMeal", 0);
            string goalText;
            int resourceAmount = 0;

            // Event-mode levels show fixed text and skip the score target and plural handling.
            if (levelData.gameMode == GameDefinitions.GameModes.EVENT_MODE)
            {
                goalScore.text = "Eat !";
            }
            else
            {
                string goalScorePart1Temp = string.Empty;
                // The target is the next star threshold: 0 stars uses oneStarScore with the
                // zero-star lead-in, 1 uses twoStarsScore, and 2 or 3 use threeStarsScore. Any
                // other value gives empty text. Example: 1 star and twoStarsScore 500 give part1 +
                // " 500 " + part2.
                switch (levelStars)
                {
                    case 0:
                        resourceAmount = levelData.oneStarScore;
                        goalScorePart1Temp = preLevelGoalScorePart1ForZeroStars + " "; 
                        goalText = goalScorePart1Temp + resourceAmount.ToString() + " " + preLevelGoalScorePart2;
                        break;
                    case 1:
                        resourceAmount = levelData.twoStarsScore;
                        goalScorePart1Temp= preLevelGoalScorePart1 + " ";
                        goalText = goalScorePart1Temp + resourceAmount.ToString() + " " + preLevelGoalScorePart2;
                        break;
                    case 2:
                        resourceAmount = levelData.threeStarsScore;
                        goalScorePart1Temp = preLevelGoalScorePart1 + " ";
                        goalText = goalScorePart1Temp + resourceAmount.ToString() + " " + preLevelGoalScorePart2;
                        break;
                    case 3:
                        resourceAmount = levelData.threeStarsScore;
                        goalScorePart1Temp = preLevelGoalScorePart1 + " ";
                        goalText = goalScorePart1Temp + resourceAmount.ToString() + " " + preLevelGoalScorePart2;
                        break;
                    default:
                        goalText = string.Empty;
                        break;
                }

                // Only English gets a plural suffix: an amount of 500 appends "s", while 1 or 0
                // appends nothing.
                if (GameLocalization.language == "English")
                {
                    goalText += addPlural(resourceAmount);
                }

                goalScore.text = goalText;
            }

                // Three-star levels use the smaller font size; this also applies to event mode.
                goalScore.fontSize = levelStars < 3 ? 115 : 95;

            //bottom part - objectives
            objective2Image.gameObject.transform.parent.gameObject.SetActive(false);

            // The second objective row is hidden above, so only the first objective is filled.
            string objective1 = string.Empty;

            // The objective text comes from the mode table. A mode missing from it logs an error
            // and leaves the old text and sprite in place.
            if (GameDefinitions.objectives.TryGetValue(levelData.gameMode, out objective1))
            {
                objective1Text.text = objective1;
                switch (levelData.gameMode)
                {
                    case GameDefinitions.GameModes.BASIC:
                        objective1Image.sprite = modeBasicSprite;
                        break;
                    case GameDefinitions.GameModes.ANGER_MANAGEMENT:
                        objective1Image.sprite = modeAngerManagmentSprite;
                        break;
                    case GameDefinitions.GameModes.BELLY_RUMBLE:
                        objective1Image.sprite = modeBellyRumbleSprite;
                        break;
                    case GameDefinitions.GameModes.FIRST_TO_FINISH:
                        objective1Image.sprite = modeFirstToFinishSprite;
                        break;
                    case GameDefinitions.GameModes.NOWHERE_TO_RUN:
                        objective1Image.sprite = modeNoWhereToRunSprite;
                        break;
                    case GameDefinitions.GameModes.RIOT:
                        objective1Image.sprite = modeRiotSprite;
                        break;
                    case GameDefinitions.GameModes.EVENT_MODE:
                        objective1Image.sprite = modeRiotSprite;
                        break;
                }
            }
            else
            {
                Debug.LogError("Objective string for given enum is not found!");
            }
            // The icon x is the text length times a step, -16 for English and -45 otherwise. For
            // example, 20 English characters give x = -320. Only x changes, and y and z are kept.
            int numOfLettersObjective1 = objective1Text.text.Length;
            Vector3 tempLocalPositionObjective1 = objective1Image.gameObject.transform.localPosition;
            float move = -16f;
            if (GameLocalization.language == "English")
            {
                move = -16f;

            }
            else
            {
                move = -45f;
            }
            tempLocalPositionObjective1.x = numOfLettersObjective1 * move;
            objective1Image.gameObject.transform.localPosition = tempLocalPositionObjective1;
        }
        else
        {
            Debug.LogError("Not exist level data for current id !");
        }
    }

	/// <summary>
	/// Returns "s" only for amounts above one, so 0 and 1 stay singular.
	/// </summary>
	string addPlural(int numMeals)
	{
		return numMeals > 1 ? "s" : "";
	}

    /// <summary>
    /// The match is not started here; OnPopupAnimationOutFinished starts it once the out animation
    /// ends.
    /// </summary>
    public void OnClickHandlerStart()
    {
        needStartMatch = true;
        // play out animation, listener of animation event will start match   
        animator.SetTrigger("AnimationOut");
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
    }


    /// <summary>
    /// Plays the same out animation, but with the flag cleared the out-finished handler only closes
    /// the popup.
    /// </summary>
    public void OnClickHandlerClosePreLevel()
    {
        needStartMatch = false;

        // play out animation
        animator.SetTrigger("AnimationOut");
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
    }

    /// <summary>
    /// The buttons become usable only once the in animation has finished.
    /// </summary>
    private void OnPopupAnimationInFinished()
    {
        startButton.interactable = true;
        closeButton.interactable = true; 
    }

    /// <summary>
    /// Returns the reward images in the not-connected part to their return points before the popup
    /// closes.
    /// </summary>
    private void OnPopupAnimationOutFinished()
    { 
        // return images to return point
        itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(notConnectedPart.rewardTokenImgHolder);
        itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(notConnectedPart.rewardUnlockItemImageHolder);

        //destroy this game object
        gameObject.GetComponent<AppModalView>().Close();
        // levelName holds the value set by the last OnPreLevelPopupModalStarted.
        if (needStartMatch)
		{
			//Set match values before match is start
            matchStateModel.StartMatchInLevel( levelName);

            //Strange will intercept level changed event and load map scene
            LevelLoader.LoadLevel();
		}
    }

    /// <summary>
    /// Entry point for each show. The steps run in order: init services, resolve configs, fill the
    /// popup, set up the rewards and leaderboard, and only then play the in animation.
    /// </summary>
    private void OnPreLevelPopupModalStarted(int levelIndex)
    { 
        // Initialized first; OnPopupAnimationOutFinished later uses its mapImagesHolder.
        itemServices.Init();

        mapConfigData = mapConfigModel.GetMapConfigById("Default"); 
        // The index selects from the Default map's level names, and an out-of-range index throws
        // here before anything is filled.
        levelName = mapConfigData.levelNames[levelIndex];
        levelConfigData = levelConfigModel.GetLevelConfigById(levelName);
        FillPopup(levelConfigData);
        //Show rewards in case of unconnected facebook 
        generalServices.SetFbRewardsOnNotconnectedPart(notConnectedPart.rewardSoftCurrencyNumberText, notConnectedPart.rewardHardCurrencyNumberText, notConnectedPart.rewardTokenImgHolder, notConnectedPart.rewardTokenNumberText, notConnectedPart.rewardUnlockItemImageHolder, notConnectedPart.rewardUnlockItemText);

        levelFriendsLeaderboardView.CheckLoginAndShowleaderboard(levelIndex);

        // Triggered last, so every field is filled before the popup animates in.
        animator.SetTrigger("AnimationIn");
    }
}
