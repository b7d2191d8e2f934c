// Map-screen controller for the Christmas costumes campaign: opens the Christmas costumes popup when the map asks
// for it or its map button is tapped, shows that button while the campaign runs and tells when the campaign ends.
using System.Collections;
using UnityEngine;
using TabTale;

public class ChristmasCostumesPopUpManager : GameView
{
    private const string PopUpPath = "Prefabs/Popup/Map/ChristmasPopUpPanel";

    [Inject]
    public ShowChristmasCostumesPopUp showChristmasCostumesPopUp { get; set; }

    [Inject]
    public ChristmasCostumesPopupStarted christmasCostumesPopupStarted { get; set; }

    [Inject]
    public CampaignPeriodJustFinished campaignPeriodJustFinished { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    public GameObject christmasButton;

    protected override void Start()
    {
        base.Start();

        showChristmasCostumesPopUp.AddListener(ShowPopUp);

        if (generalServices.IsCampaignPromotionActive(false))
        {
            StartCoroutine(UpdateTimeLeftCoro());
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        showChristmasCostumesPopUp.RemoveListener(ShowPopUp);
    }

    /// <summary>
    /// Called by the map once it knows the current level: the button shows only while the campaign runs.
    /// </summary>
    public void ManageChristmasButton(int levelIndex)
    {
        christmasButton.SetActive(generalServices.IsCampaignPromotionActive(true));
    }

    private void ShowPopUp()
    {
        modalityManager.Add(new AppModalHandle(PopUpPath), true);
        christmasCostumesPopupStarted.Dispatch();
    }

    public void OnClickHandlerOpenChristmasPopUp()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);

        modalityManager.Add(new AppModalHandle(PopUpPath, IModalMaskType.Masked), true, true);
        christmasCostumesPopupStarted.Dispatch();
    }

    /// <summary>
    /// Checks the campaign dates once a second (going offline does not end it); when the campaign ends it says so
    /// once and hides the button.
    /// </summary>
    private IEnumerator UpdateTimeLeftCoro()
    {
        while (generalServices.IsCampaignPromotionActive(false))
        {
            yield return new WaitForSeconds(1.0f);
        }

        campaignPeriodJustFinished.Dispatch();
        christmasButton.SetActive(false);
    }
}
