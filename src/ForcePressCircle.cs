/*
 * Shows a burst of expanding, fading rings at the screen point of each force press. Awake clones
 * the template image numRings times as hidden siblings and subscribes to the ForcePress signal.
 * Each press gives idle rings staggered start times. Update then grows and fades each started ring
 * over duration seconds and marks it idle again with a start time of -1. Rings still running from
 * an earlier press keep their existing timing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale;


public class ForcePressCircle : GameView
{
	[Inject]
	public ForcePress forcePressSignal { get; set; }
	
	public Image forcePressCircle;
	
	public int numRings;
	
	public float duration;
	
	/// <summary>
	/// rings and startTimes are parallel lists indexed by ring, and a start time of -1 marks an
	/// idle ring.
	/// </summary>
	private List<Image> rings = new List<Image>();
	private List<float> startTimes = new List<float>();
	private bool showingEffect;
	
	void Awake ()
	{
		base.Awake ();
		
		// numRings must already be set when Awake runs, because only that many clones are ever
		// created.
		for(int i = 0; i < numRings; i++)
		{
			rings.Add(Instantiate(forcePressCircle).gameObject.GetComponent<Image>());
			rings[i].transform.parent = forcePressCircle.transform.parent;
			rings[i].transform.position = forcePressCircle.transform.position;
			rings[i].transform.localScale = forcePressCircle.transform.localScale;
			rings[i].enabled = false;
			startTimes.Add(-1);
		}
		// The template itself is never shown; it only supplies position, scale and parent for the
		// clones.
		forcePressCircle.enabled = false;
		
		forcePressSignal.AddListener (OnForcePress);
	}
	
	void OnDestroy()
	{
		forcePressSignal.RemoveListener (OnForcePress);
	}
	
	void OnForcePress (Vector3 screenPoint)
	{
		showForcePressEffect(screenPoint);
	}
	
	private void showForcePressEffect(Vector3 screenPoint)
	{
		Vector3 worldPoint = Camera.main.ScreenToWorldPoint(screenPoint);
		// Only z is zeroed after conversion, so the rings share the z plane.
		worldPoint.z = 0;
		forcePressCircle.rectTransform.localScale = Vector3.one;
		forcePressCircle.rectTransform.position = worldPoint;
		forcePressCircle.enabled = false;
		
		// Example: duration 1 and numRings 4 start the rings 0, 0.25, 0.5 and 0.75 seconds after
		// the press.
		float delay = duration / numRings;
		float timeNow = Time.time;
		for(int i = 0; i < numRings; i++)
		{
			//if not already active, activate this one
			if(startTimes[i] < 0)
			{
				startTimes[i] = timeNow + i*delay;
				rings[i].rectTransform.position = forcePressCircle.rectTransform.position;
				rings[i].enabled = false;
			}
		}
		showingEffect = true;
	}
	
	void Update ()
	{
		if(showingEffect)
		{
			bool anyRingsStillActive = false;
			for(int i = 0; i < numRings; i++)
			{
				float start = startTimes[i];
				float now = Time.time;
				// A ring is animated only once its scheduled start has arrived; until then it
				// stays hidden.
				if(start > -1 && now >= start)
				{
					if(!rings[i].enabled)
						rings[i].enabled = true;
					
					float normTime = (Time.time - startTimes[i]) / duration;
					if(normTime > 1)
					{
						normTime = 1;
						rings[i].enabled = false;
						startTimes[i] = -1;
					}
					else
					{
						anyRingsStillActive = true;
					}
					
					float minSize = 0.3f;
					float maxSize = 2.0f;
					
					// Scale runs from 0.6 at normTime 0 to 2.0 at normTime 1; halfway, it is 1.3.
					rings[i].rectTransform.localScale = maxSize * Vector3.one * (minSize + (1 - minSize) * normTime);
					Color color = rings[i].color;
					float minAlpha = 0.2f;
					// Alpha falls from 0.8 at normTime 0 to 0 at normTime 1.
					color.a = 1 - (minAlpha + (1-minAlpha)*normTime);
					rings[i].color = color;
				}
			}
			
			if(!anyRingsStillActive)
				showingEffect = false;
		}
		
	}
}
