/*
 * Each frame, moves this object vertically to follow a scrolling UI rect, converting the rect's y
 * into model units.
 */
using UnityEngine;
using UnityEngine.UI;


public class MapModelScrollCopier : MonoBehaviour 
{
	public const float MODEL_SCREEN_HEIGHT = 10.08f;
	public const float RECT_SCREEN_HEIGHT = 2046f;

	public RectTransform scrollMapRect;

	void Start () {
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// Rect units are scaled to model units: a rect y of 2046 gives 10.08, and 1023 gives 5.04,
		// while x and z stay unchanged.
		float Y = scrollMapRect.localPosition.y * (MODEL_SCREEN_HEIGHT / RECT_SCREEN_HEIGHT);
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, Y, gameObject.transform.localPosition.z);
	}
}
