/*
 * On scene start, decides whether to open the social-network permission popup. It opens when the
 * last finished level index equals the configured level and both stored values are 0. If the daily
 * reward modal is showing at that moment, it instead stores waitToNextLevel so a later start opens
 * it. Listeners on the daily reward signals keep dailyRewardIsOffScreen current. The popup itself
 * appears only when the player is not logged in and verified and does not own the "FbConnect"
 * item.
 */
using UnityEngine;
using TabTale;
using Random = UnityEngine.Random;

public class FaceBoookPermissionManager : GameView {

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

    // Signals
    [Inject]
    public ModalFacebookPermissionPopupStarted modalFacebookPermissionPopupStarted { get; set;}


    // Signals
    [Inject]
    public DailyRewardModalStarted dailyRewardModalStarted { get; set;}

    // Signals
    [Inject]
    public DailyRewardAnimationOutFinished dailyRewardAnimationOutFinished { get; set;}

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    private int numberOfLevel;
    private int levelFinish = -1;
    private int waitToNextLevel;
    private bool dailyRewardIsOffScreen = true;
    private int showOnlyOneTime;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start ();

        dailyRewardModalStarted.AddListener(DailyRewardOnScreen);
        dailyRewardAnimationOutFinished.AddListener(DailyRewardOffScreen);

        // Defaults to 0 when unset, so the check matches while no level is won.
        numberOfLevel = generalParametersConfigModel.GetInt("ShowFaceBookRequestForPermissionAfterLevel", 0);
        levelFinish = mapStateModel.IndexOfLastLevelFinish();
        waitToNextLevel = PlayerPrefs.GetInt("waitToNextLevel", 0);
        showOnlyOneTime = PlayerPrefs.GetInt("popUpDisplayed", 0);

        // Example: with the setting at 5, a last finished level index of 5 and both stored values
        // 0, the popup opens, or waitToNextLevel becomes 1 if the daily reward is on screen. On
        // any later start with waitToNextLevel at 1, the else branch opens it regardless of level.
        if (numberOfLevel == levelFinish && waitToNextLevel == 0 && showOnlyOneTime == 0)
        {
            if(dailyRewardIsOffScreen)
            {
                OpenFacebookPermissionPopup();
            }
            else
            {
                PlayerPrefs.SetInt("waitToNextLevel", 1);
            }
        }
        else if(waitToNextLevel == 1)
       	{
            OpenFacebookPermissionPopup();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        dailyRewardModalStarted.RemoveListener(DailyRewardOnScreen);
        dailyRewardAnimationOutFinished.RemoveListener(DailyRewardOffScreen);
    }

    private void OpenFacebookPermissionPopup()
    {
        // Every path that opens the popup ends here, so both checks also gate the deferred open.
        if( !generalServices.FacebookIsLoggedInAndVerified() && !inventoryStateModel.HasItem("FbConnect") )
        {
            AppModalHandle modal = new AppModalHandle("Prefabs/Facebook/ModalFacebookPermissionPopup",IModalMaskType.Masked);
            modalityManager.Add(modal, true, false);
            modalFacebookPermissionPopupStarted.Dispatch();
        }
    }

    private void DailyRewardOnScreen()
    {
        dailyRewardIsOffScreen = false;
    }

    private void DailyRewardOffScreen()
    {
        dailyRewardIsOffScreen = true;
    }
}
