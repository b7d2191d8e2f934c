/*
 * On Start, fills each assigned shop text with its localized string from GameLocalization.
 * Unassigned fields are skipped, so the component can sit in a scene that has only some of these
 * labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class InitialLocalization : MonoBehaviour
{

    public Text shopLaunchBoxTutorialItem;
    public Text shopUpgradeTutorialItem;

    public Text shopUpgradeWithPrizesButtonText;


    void Start () 
    {
        if (shopLaunchBoxTutorialItem != null)
        {
            shopLaunchBoxTutorialItem.text = GameLocalization.Get("shopTutorialItemLunchbox");
        }

        if (shopUpgradeTutorialItem != null)
        {
            shopUpgradeTutorialItem.text = GameLocalization.Get("shopTutorialItemUpgrade");
        }

        if (shopUpgradeWithPrizesButtonText != null)
        {
            shopUpgradeWithPrizesButtonText.text = GameLocalization.Get("commonPrizes");
        }
	}

}
