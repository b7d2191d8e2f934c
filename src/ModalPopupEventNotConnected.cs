/*
 * Shows the not-connected popup that the leaderboard's Go button opens when there is no
 * connection. Its started signal, registered in Awake, plays the in animation, and the close
 * button plays the out animation and sound. The out-finished signal, registered in Start, closes
 * the modal.
 */
using UnityEngine;
using TabTale;

public class ModalPopupEventNotConnected : GameView
{
	[Inject] public EventNotConnectedPopupAnimationOutFinished eventNotConnectedPopupAnimationOutFinished{ get; set; }

	[Inject] public EventNotConnectedPopupModalStarted eventNotConnectedPopupModalStarted{ get; set; }

	[Inject] public SoundManager soundManager{ get; set; }

	private Animator animator;

	protected override void Awake()
	{
		base.Awake ();

		eventNotConnectedPopupModalStarted.AddListener (OnEventNotConnectedPopupModalStarted);
	}
	
	protected override void Start () 
	{
		eventNotConnectedPopupAnimationOutFinished.AddListener (OnEventNotConnectedPopupAnimationOutFinished);
	}
	
	protected override void AddListeners()
	{
	}
	
	protected override void RemoveListeners()
	{
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy ();
		
		eventNotConnectedPopupAnimationOutFinished.RemoveListener (OnEventNotConnectedPopupAnimationOutFinished);
		eventNotConnectedPopupModalStarted.RemoveListener (OnEventNotConnectedPopupModalStarted);
	}
	
	public void OnClickHandlerClose () {
		
		// The animator is set only by the started handler, so that signal must have fired first.
		animator.SetTrigger ("AnimationOut");
		
		soundManager.PlaySound (CustomSoundMapping.Map.MenuClose, SoundLayer.Main);
	}
	
	private void OnEventNotConnectedPopupModalStarted()
	{
		if (animator == null) {
			animator = gameObject.GetComponent<Animator> ();
		}
		
		animator.SetTrigger ("AnimationIn");
	}
	
	private void OnEventNotConnectedPopupAnimationOutFinished()
	{
		gameObject.GetComponent<AppModalView> ().Close ();
	}
}
