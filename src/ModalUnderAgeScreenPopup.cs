using UnityEngine;
using UnityEngine.UI;
using static LevelLoader;

public class ModalUnderAgeScreenPopup : MonoBehaviour
{

    public Text title;
    public Text okButtonText;

    void Awake()
    {
        title.text = GameLocalization.Get("underAgeTitle");
        okButtonText.text = GameLocalization.Get("commonOk");

        // First launch of app. Display alert to ask the player age.
        if (!PlayerPrefs.HasKey("isAgePromptAnswered") || !PlayerPrefs.HasKey("isSocialNetworkAllowed"))
        {
            gameObject.SetActive(true);
            Loader.ReportParentalGateStartToAnalytics();
            return;
        }
        
        gameObject.SetActive(false);
    }

    private bool IsPlayerOldEnough(int numOfYears)
    {
        bool isOldEnough = false;
        // 13 is the cutoff; exactly 13 counts as old enough.
        if( numOfYears >=13 )
        {
            isOldEnough = true;
        }
        return isOldEnough;
    }


    public void OnClickAgeOkButton()
    {
        int age = ModalUnderAgeScrollControl._control.SelectedYear();
        // 0 means the centred item is missing or shows "--", so the tap is ignored and the prompt
        // stays open.
        if (age == 0) return;

        if (IsPlayerOldEnough(age))
        {
            // Age is at least 13. Enable social network features.
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            Loader.RunSocialService();
        }
        else
        {
            // Age is lower then 13. Disable social network features.
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 0);
        }

        // Age prompt was answered succesfully. Mark it.
        PlayerPrefs.SetInt("isAgePromptAnswered", 1);
        Loader.ReportParentalGateCompleteToAnalytics(age);
        gameObject.SetActive(false);

    }


}
