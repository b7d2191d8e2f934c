/*
 * Holds references to the UI elements of one shop entry, assigned in the Unity inspector. On Start
 * it sets localized text on the claimed button's label and on the supersized marker, skipping
 * either one whose reference is not assigned.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopListItem : MonoBehaviour 
{
	public Text title;
	public Text description;
	public GameObject imageHolder;
	public Text priceLabel;
	public Text priceLabelAdditional;
	public Image priceIconHolder;
	public Button buyButton;
    public Button FbConnectButton;
    public Button claimedButton;
	public Text quantityLabel;
	public Text statusLabel;
	public GameObject onCheckmark;
	public GameObject packPart=null;
	public List<GameObject> packImageHolders=null;
	public List<Text> packQuantityTexts=null;
	[HideInInspector]
	public List<int> packQuantity;
	public Image marker;
	public Text markerText;
	public Text priceLabelPrefix;
	public Text notAvailableLabel;
	public Image buyButtonImage;
	public GameObject[] emptyUpgradeStars;
	public GameObject[] fullUpgradeStars;
	public Animator shakeAnimator;
	public Button showPrizesButton;
	public Text supersizedMarkerText;
	public Image bannerImage;
	public Text oldPricePromotion;

	void Start()
	{
		if (claimedButton != null)
			claimedButton.GetComponentInChildren<Text>().text = GameLocalization.Get("commonClaimed");
		if (supersizedMarkerText != null)
			supersizedMarkerText.text = GameLocalization.Get("promotionSupersizedTitle");
	}
}
