/*
 * Scrolls the credits text upward after a one-second delay, and a drag pauses it. Update invokes
 * the updater delegate each frame, and the steps swap themselves in and out of it. The delay step
 * hands over to the moving step, which removes itself once the text reaches maxUpPos. The
 * out-signal resets the delay and snaps the text to its start height.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

public class ModalCreditsPanelControl : GameView, IBeginDragHandler, IDragHandler, IEndDragHandler
{

	public Transform ScrollableText;

	float maxUpPos;
	float startPos;
	private float speedOfMoving = 300;
	private float delayTime = 1f;
	float movingStep;

	delegate void Updater();
	Updater updater;

	#region Strange

	[Inject]
	public ModalCreditsAnimationOUT modalCreditsAnimationOUT{ get; set; }

	#endregion

	protected override void Start()
	{
		base.Start ();

		startPos = ScrollableText.transform.localPosition.y;
		maxUpPos = -800f;

	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// IdleVoid keeps the delegate non-null for Update's Invoke, and removing before adding
		// keeps a single delay step.
		updater += IdleVoid;
		updater -= DelayStartOfMovigText;
		updater += DelayStartOfMovigText;

		modalCreditsAnimationOUT.AddListener(ResteMe);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		modalCreditsAnimationOUT.RemoveListener(ResteMe);
	}

	void Update()
	{
		updater.Invoke();

	}

	void ResteMe()
	{
		delayTime = 1f;
		movingStep = Time.unscaledDeltaTime * speedOfMoving;
		movingStep = Mathf.RoundToInt (movingStep);
		ScrollableText.transform.localPosition = new Vector3 (ScrollableText.transform.localPosition.x, startPos, ScrollableText.transform.localPosition.z);
	}

	void IdleVoid()
	{
	}

	void DelayStartOfMovigText()
	{
		
		delayTime -= Time.unscaledDeltaTime;
		if (delayTime < 0)
		{
			updater -= DelayStartOfMovigText;
			// Removing first avoids a second MovingText if a drag ended during the delay.
			updater -= MovingText;
			updater += MovingText;
		}
	}
	
	void MovingText()
	{
	
		if (ScrollableText.transform.localPosition.y < maxUpPos) 
		{
			// At 60 fps the step is 5 units, so text at -1000 reaches -800 in 40 frames.
			movingStep = Time.unscaledDeltaTime * speedOfMoving;
			ScrollableText.transform.localPosition += (Vector3.up * movingStep);
		}
		else
		{
			ScrollableText.transform.localPosition = new Vector3 (ScrollableText.transform.localPosition.x, maxUpPos, ScrollableText.transform.localPosition.z);
			updater -= MovingText;
		}

	}

	void HideText()
	{
	}

	public void OnBeginDrag(PointerEventData point)
	{
		updater -= MovingText;
	}
	
	public void OnDrag(PointerEventData point)
	{

	}
	
	public void OnEndDrag(PointerEventData point)
	{
		updater += MovingText;
	}
	
	

}
