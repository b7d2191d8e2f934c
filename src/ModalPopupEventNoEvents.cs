/*
 * Shows the no-events popup. The started signal, registered in Awake, fetches the animator and
 * plays the in animation, while the close button plays the out animation and the menu-close sound.
 * The out-finished signal, registered in Start, then closes the modal, and both listeners are
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ModalPopupEventNoEvents : GameView
{
	[Inject] public EventNoEventsPopupAnimationOutFinished eventNoEventsPopupAnimationOutFinished{ get; set; }

	[Inject] public EventNoEventsPopupModalStarted eventNoEventsPopupModalStarted{ get; set; }

	[Inject] public SoundManager soundManager{ get; set; }

	public Text title;
	public Text desc;
	public Text backToMapButtonLabel;

	private Animator animator;

	private void Translate()
	{
		title.text = GameLocalization.Get ("noEventsTitle");
		desc.text = GameLocalization.Get ("noEventsDesc");
		backToMapButtonLabel.text = GameLocalization.Get ("noEventsBackToMapLabel");
	}

	protected override void Awake()
	{
		base.Awake ();
		
		Translate ();
		
		eventNoEventsPopupModalStarted.AddListener (OnEventNoEventsPopupModalStarted);
	}
	
	protected override void Start () 
    {
		eventNoEventsPopupAnimationOutFinished.AddListener (OnEventNoEventsPopupAnimationOutFinished);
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

		eventNoEventsPopupAnimationOutFinished.RemoveListener (OnEventNoEventsPopupAnimationOutFinished);
		eventNoEventsPopupModalStarted.RemoveListener (OnEventNoEventsPopupModalStarted);
	}
	
	public void OnClickHandlerClose () {
		
		// The animator is fetched only by the started handler, so this needs the popup to have
		// been opened through its signal.
		animator.SetTrigger ("AnimationOut");
		
		soundManager.PlaySound (CustomSoundMapping.Map.MenuClose, SoundLayer.Main);
	}

	private void OnEventNoEventsPopupModalStarted()
	{
		if (animator == null) {
			animator = gameObject.GetComponent<Animator> ();
		}
		
		animator.SetTrigger ("AnimationIn");
	}
	
	private void OnEventNoEventsPopupAnimationOutFinished()
	{
		gameObject.GetComponent<AppModalView> ().Close ();
	}
}
