/*
 * Persistent loading-screen object that reaches each scene through an intermediate Load scene.
 * LoadCustomScene shows a tip and the loading panel, loads Load asynchronously, then loads the
 * requested scene. The bar fills from 0 to 0.5 during the first load and from 0.5 to 1 during the
 * second. A per-frame delegate runs the progress check and drops back to an empty method between
 * stages. The static load methods go through the static Loader, so an instance must have run Awake
 * before they are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TabTale.Publishing;
using TabTale;


public class LevelLoader : GameView
{
    /// <summary>
    /// Single surviving instance, set by the first Awake and used by every static load method.
    /// </summary>
    public static LevelLoader Loader = null;

    public static string levelName = string.Empty;

    private delegate void Updater();

    public Transform loadingPanel;
    public RectTransform tipPanel;
    public Text progress;
    public Text tip;
    public Text loadingLabel;
    public GameObject loadingBar;
    public Image loadingAmountImage;
    public Text copyrights;
    public Text biggestTitle;

    public float offset;
    
    bool isTargerScene;
    public string toLoad;

    /// <summary>
    /// Called from Update each frame; holds Empty when idle and CheckAsyncOperationProgress while a
    /// load runs.
    /// </summary>
    private Updater updater;

    [Inject]
    public RequestInterstitialSignal requestInterstitialSignal { set; get; }

    [Inject]
    public InterstitialChecker interstitialChecker { set; get; }
    
    private IModalHandle _handler;

    private AsyncOperation asyncOperation;

    [Inject]
    public ILocationManager iLocManager { set; get; }

    [Inject]
    public LocationLoadedSignal locationLoadedSignal { set; get; }

    [Inject]
	public MapConfigModel mapConfigModel { set; get; }

	[Inject]
	public MapStateModel mapStateModel { set; get; }

    [Inject]
    public LevelStateModel levelStateModel { set; get; }

    [Inject]
    public MatchStateModel matchStateModel { set; get; }

    [Inject]
    public InterstitialDoneSignal interstitialDoneSignal { set; get; }

    [Inject]
    public ISocialService socialService { set; get; }

    [Inject]
	public DeltaDNAEventsService analytics { set; get; }

    public string firstLevelName;
    MapConfigData mapData;
    TabTale.GameElementData gameData;

    public int neverShowRateUs;

    void Translate()
	{
		copyrights.text = GameLocalization.Get("copyrights");
	}

	override protected void Awake()
	{
		base.Awake();

		Translate();

		// The first instance becomes Loader and any later one destroys its own GameObject, keeping
		// one loader across scenes.
		if (Loader == null)
        {
            Loader = this;
        }
        if (Loader != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        // Starts idle so Update has a delegate to call before any load begins.
        updater = Empty;

        LoadTips();

        biggestTitle.text = GameLocalization.Get("bigTitleOnCover");
    }

    protected override void Start()
	{
		base.Start();
	}

	void Empty()
	{
	}

    private void LoadTips()
    {
        RateUsServiceFix();
    }

    public void ShwAd()
    {
        if(interstitialChecker.ShouldDisplayInterstitial())
        {
            interstitialChecker.ResetPlaySessionCount();
            requestInterstitialSignal.Dispatch();
        }
    }

    /// <summary>
    /// Stops listening and opens the Map only when the result reports success; on failure it stays
    /// subscribed.
    /// </summary>
    void InterstitialFinishLoadMap(LocationResult location)
    {
        if (location.success)
        {
            interstitialDoneSignal.RemoveListener(InterstitialFinishLoadMap);
            LoadCustomScene("Map");
        }
    }

    public void RunSocialService()
    {
        socialService.Init();
    }

    /// <summary>
    /// True once the first level of the Default map has at least one star; the map config is
    /// fetched on first use and then cached in mapData.
    /// </summary>
    public bool loadMapAfterFirstLevel()
    {
        //GO TO MAP FIRST TIME AFTER FINISH LEVEL 1
        if (mapData == null)
        {
            mapData = mapConfigModel.GetMapConfigById("Default");
        }

        firstLevelName = mapData.levelNames[0];
        gameData = levelStateModel.GetLevelProgress(firstLevelName, Game.LevelProgress.LEVEL_STARS);
        return (gameData.value >= 1) ? true : false;
    }

    /// <summary>
    /// Reads the stored neverShowRateUs flag, writing 0 on first run so the key exists from then
    /// on.
    /// </summary>
    private void RateUsServiceFix()
    {
        if (PlayerPrefs.HasKey("neverShowRateUs"))
        {
            neverShowRateUs = PlayerPrefs.GetInt("neverShowRateUs");
        }
        else
        {
            PlayerPrefs.SetInt("neverShowRateUs", 0);
            neverShowRateUs = 0;
        }
    }

    public void SetRateUsInt(int neverShow)
    {
        PlayerPrefs.SetInt("neverShowRateUs", neverShow);
        neverShowRateUs = neverShow;
    }

    void Update()
    {
        updater();
    }

    /// <summary>
    /// For any scene index other than 0, 1 and 2 the loading UI is hidden; for those three it is
    /// left as it is.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (level != 1 && level != 0 && level != 2)
        {
            loadingPanel.gameObject.SetActive(false);
            tipPanel.gameObject.SetActive(false);
            loadingBar.SetActive(false);
            copyrights.gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Instantiates the loader prefab from Resources only when no Loader exists; the new object's
    /// Awake then registers it.
    /// </summary>
    private static void CreateLoader()
    {
        if (Loader == null)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/LevelLoader");
            var instance = Instantiate(prefab) as GameObject;
        }
    }

    /// <summary>
    /// Requests an interstitial if the checker allows it, then starts the map load.
    /// </summary>
    public static void LoadMap()
    {
        Loader.ShwAd();
        LoadCustomScene("Map");
    }

    public static void LoadLevel()
    {
        Loader.InterstitialIncreaseSession();
        LoadCustomScene("Game");
    }

    public void InterstitialIncreaseSession()
    {
        interstitialChecker.IncreasePlaySessionCount();
    }

    /// <summary>
    /// The target is stored in toLoad before LoadLoaderScene starts, because the second stage reads
    /// it once the Load scene finishes.
    /// </summary>
    public static void LoadCustomScene(string sceneName)
    {
        Loader.RefreshTip();
        Loader.toLoad = sceneName;
        Resources.UnloadUnusedAssets();
        Loader.LoadLoaderScene();
    }

    void LoadLoaderScene()
    {
        loadingPanel.gameObject.SetActive(true);
        loadingBar.SetActive(true);
        copyrights.gameObject.SetActive(true);

        loadingAmountImage.fillAmount = 0;
        offset = 0;
        isTargerScene = false;

        asyncOperation = Application.LoadLevelAsync("Load");
        
        // Removing before adding keeps the check from being attached twice when a load starts
        // while one is running.
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;
    }

    void LoadTargetScene()
    {
        // Offset 0.5 moves the bar into its upper half, and isTargerScene stops yet another stage
        // from following.
        offset = 0.5f;
        isTargerScene = true;
        asyncOperation = Application.LoadLevelAsync(toLoad);
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;
    }

    void RefreshTip()
    {
        // Random.Range with int bounds excludes the upper bound, so every tip index can be drawn;
        // an empty tips list throws here.
        tip.text = StartingLoader.tips[UnityEngine.Random.Range(0, (StartingLoader.tips.Count))];
        tipPanel.gameObject.SetActive(true);
    }

    void CheckAsyncOperationProgress()
    {
        // Maps each stage's 0 to 1 progress onto half the bar, e.g. 0.6 in the second stage gives
        // 0.3 + 0.5 = 0.8.
        float progress = asyncOperation.progress * 0.5f + offset;
        loadingAmountImage.fillAmount = progress;

        if (asyncOperation.isDone)
        {
            asyncOperation = null;
            GC.Collect();
            Resources.UnloadUnusedAssets();
            // Empty is restored first and LoadTargetScene then re-attaches the check, so a
            // finished Load scene leads straight into the target scene and a finished target scene
            // ends the cycle.
            updater = Empty;
            if (!isTargerScene)
            {
                LoadTargetScene();
            }
        }
    }

    /// <summary>
    /// Returns the negation of IntroVideoIsDisplayed from the map state.
    /// </summary>
    public bool IntroVideoIsPlayed()
    {
        return !mapStateModel.IntroVideoIsDisplayed();
    }

    public void PlayIntroVideo()
    {
        // The video is recorded as shown before playback starts.
        mapStateModel.SetIntroVideoIsShowed(true);
        StartCoroutine(PlayVideoAfterDelay());
    }

    /// <summary>
    /// Waits half a second, reports the intro start, plays the movie with hidden controls and
    /// reports completion one second later.
    /// </summary>
    private IEnumerator PlayVideoAfterDelay()
    {
        yield return new WaitForSeconds(0.5f);

        analytics.IntroStart();

        Handheld.PlayFullScreenMovie("IntroVideo/storyboardnordera.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
        yield return new WaitForSeconds(1f);

        analytics.IntroComplete();
    }

    public void ReportParentalGateStartToAnalytics()
    {
        analytics.ParentalGateStart();
    }

    public void ReportParentalGateCompleteToAnalytics(int age)
    {
        analytics.ParentalGateComplete(age);
    }

    public void ShowFirstTimePromotingPurchas()
    {
        // Passes false to the map state's promoting-purchase flag.
        mapStateModel.SetPromotingPurchasIsShowedOnce(false);
    }
}
