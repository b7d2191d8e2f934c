/*
 * Fills one UI entry with an icon, an amount and a description; the caller picks the icon by
 * passing one of three fixed key strings.
 */
using UnityEngine;
using UnityEngine.UI;

public class MysterySpecialItem : MonoBehaviour {

	public Image iconImage;
	public Text discText;
	public Text amountText;

	public Sprite hardCurrencyImage;
	public Sprite softCurrencyImage;
	public Sprite tokenImage;
	
	/// <summary>
	/// A name matching none of the three keys leaves the current sprite as it is.
	/// </summary>
	public void SetImageIcon (string imageName)
	{
		if (imageName == "hardCurrencyImage"){
			iconImage.sprite = hardCurrencyImage;
		}
		if (imageName == "softCurrencyImage"){
			iconImage.sprite = softCurrencyImage;
		}		
		if (imageName == "tokenImage"){
			iconImage.sprite = tokenImage;
		}		
	}
	
	public void SetAmountPrice (string text)
	{
		// The amount is shown exactly as passed, with no "x" prefix as MysteryRareItem adds.
		amountText.text = text;
	}

	public void SetDescriptionText (string text)
	{
		discText.text = text;
	}
}
