/*
 * Collects every Image under this object and finds one by object name or by sprite name. It can
 * also move a held image back to a return point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapImagesHolder : MonoBehaviour {

	public Sprite softCurrencyImage;
	public Sprite hardCurrencyImage;
	public GameObject returnPoint;

	[HideInInspector]
	public List<Image> shopImages;

	void Start () {
		RebuildAllReferenceInHolder ();
	}

	public void RebuildAllReferenceInHolder()
	{
		// Clearing first stops repeated rebuilds from adding duplicates; the true argument
		// includes inactive children, and this object's own Image is included too.
		shopImages.Clear ();
		Image[] array = transform.GetComponentsInChildren<Image> (true);

		foreach (Image img in array) {
			shopImages.Add (img);
		}
	}

	public Image FindShopImageByName(string name)
	{
		// Linear scan that returns the first match in hierarchy order, or null when nothing
		// matches.
		foreach (Image image in shopImages) {
			if(image.gameObject.name == name)
				return image;

		}
		return null;
	}

	public Image FindShopImageBySpriteName(string name)
	{
		foreach (Image image in shopImages) {
			if(image.sprite != null && image.sprite.name == name)
				return image;
		}
		return null;
	}

	public void ReturnImageFromHolderToReturnPoint(GameObject imageHolder)
	{
		// An empty holder is left alone, and only its first child is moved.
		if (imageHolder.transform.childCount > 0) 
		{

			GameObject child = imageHolder.transform.GetChild(0).gameObject;
			var pos = returnPoint.transform.localPosition;
			// Reparenting keeps the world position, so the next line then sets the local position
			// to the return point's local coordinates.
			child.transform.parent = gameObject.transform;
			child.transform.localPosition = pos;
		}
	}
	
}
