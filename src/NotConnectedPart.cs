/*
 * Holds a reward panel's text and image references; on Awake it only sets the localized
 * connect-button label, skipping that when no label is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotConnectedPart : MonoBehaviour
{
    public Text rewardSoftCurrencyNumberText;
    public Text rewardHardCurrencyNumberText;

    public GameObject rewardTokenImgHolder;
    public Text rewardTokenNumberText;

    public GameObject rewardUnlockItemImageHolder;
    public Text rewardUnlockItemText;

    public Text connectButtonText;

	void Awake ()
	{
        if (connectButtonText != null)
        {
		    connectButtonText.text = GameLocalization.Get( "commonConnect" );
        }
	}
}
