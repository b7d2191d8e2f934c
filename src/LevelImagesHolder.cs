/*
 * On Start, collects every Image beneath this object, inactive ones included, into levelImages.
 * Callers can then look an image up by object name or sprite name, or move an image out of a
 * holder back under this object at returnPoint's position.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelImagesHolder : MonoBehaviour
{
	[HideInInspector]
	public List<Image> levelImages;

	public Sprite softCurrencyImage;
    public Sprite hardCurrencyImage;
	public GameObject returnPoint;

	
	void Start ()
	{
		levelImages.Clear ();
		Image[] allShopImagesInScene = gameObject.transform.GetComponentsInChildren<Image> (true);
		foreach (Image img in allShopImagesInScene)
		{
			levelImages.Add (img);
		}
	}
	
	public Image FindShopImageByName(string name)
	{
		// A linear scan that returns the first image whose object name matches, or null if none
		// does.
		foreach (Image img in levelImages) 
		{
			if (img.gameObject.name == name)
				return img;
		}
		return null;
	}

    public Image FindShopImageBySpriteName(string name)
    {
        foreach (Image img in levelImages)
        {
            // An Image with no sprite is skipped; the first match wins.
            if (img.sprite != null && img.sprite.name == name)
                return img;
        }
        return null;
    }

    public void ReturnImageFromHolderToReturnPoint(GameObject imageHolder)
	{
		// Only the holder's first child is moved; an empty holder is left as it is.
		if (imageHolder.transform.childCount > 0) 
		{
			GameObject imageFromHolder = imageHolder.transform.GetChild(0).gameObject;
			Vector3 returnPointPosition = returnPoint.transform.localPosition;
			imageFromHolder.transform.parent = gameObject.transform;
			imageFromHolder.transform.localPosition = returnPointPosition;
		}
	}
}
