/*
 * Shows the quit confirmation. The start signal plays the in-animation. Yes quits the application,
 * while No and the back button close the modal. Listeners for the start and both
 * animation-finished signals live from Awake to OnDestroy.
 */
using TabTale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModalPopupQuitApp : BaseModalView, IBackButtonListener
{
	private Animator animator;
	public Text title;
	public Text okButton;

	[Inject]
	public QuitPanelAnimationInFinished quitPanelAnimationInFinished { get; set; }
    [Inject]
    public QuitPanelAnimationOutFinished quitPanelAnimationOutFinished { get; set; }
	[Inject]
	public QuitAppModalStarted quitAppModalStarted { get; set; }

    private void Translate()
    {
        title.text = GameLocalization.Get("quitPopupTitle");
        okButton.text = GameLocalization.Get("commonYes");
    }

	protected override void Awake ()
	{
		base.Awake ();

        Translate();

        quitPanelAnimationInFinished.AddListener(OnPanelAnimationInFinished);
        quitPanelAnimationOutFinished.AddListener(OnPanelAnimationOutFinished);
		quitAppModalStarted.AddListener (OnQuitAppModalStarted);
	}

	protected override void Start ()
	{
		base.Start ();
	}

	public void OnDestroy ()
	{
		base.OnDestroy ();
        quitPanelAnimationInFinished.RemoveListener(OnPanelAnimationInFinished);
        quitPanelAnimationOutFinished.RemoveListener(OnPanelAnimationOutFinished);
		quitAppModalStarted.RemoveListener (OnQuitAppModalStarted);
	}

	private void OnQuitAppModalStarted()
	{
		if (this.animator == null)
			this.animator = gameObject.GetComponent<Animator> ();

		// Clearing the trigger first drops any still-pending AnimationIn before it is set again
		// for this start.
		this.animator.ResetTrigger ("AnimationIn");
		this.animator.SetTrigger ("AnimationIn");
	}

	private void OnPanelAnimationInFinished()
	{
		// The in-finished signal only logs, and the out-finished handler below does nothing.
		Debug.Log ("ANIM IN DONE");
	}

	private void OnPanelAnimationOutFinished()
	{

	}

	public void OnClickHandlerYesButton()
	{
		// Application.Quit is ignored in the Unity Editor, so the app exits only in a built
		// player.
		Application.Quit();
	}

	public void OnClickHandlerNoButton()
	{
        this.gameObject.GetComponent<AppModalView>().Close();
	}

	#region IBackButtonListener implementation

    public void SubscribeToBackButtonEvent()
    {
        /*no subscription, because if the user pressed the back button before the screen is showed
         * the popup will imediately be triggered
         */
    }

	public void UnSubscribeFromBackButtonEvent ()
	{
		
	}

	/// <summary>
	/// Closes the modal the same way as the No button and returns true to report the press as
	/// handled.
	/// </summary>
	public bool HandleBackButtonPress ()
	{
		this.gameObject.GetComponent<AppModalView>().Close();
		return true;
	}

	#endregion
}
