/*
 * Shows and hides the credits modal by driving its Animator from injected signals. The in-signal
 * sets the "AnimationIn" trigger, while the close button and the back button both set
 * "AnimationOut". The panel is closed through AppModalView only when the out-signal arrives.
 * Handlers are attached in OnEnable and detached in OnDisable, so only an enabled panel reacts.
 */
using UnityEngine;
using TabTale;
using TabTale.Audio;
using strange.extensions.signal.api;
using UnityEngine.UI;

public class ModalCreditsPanel : BaseModalView, IBackButtonListener
{
	
	/// <summary>
	/// Looked up lazily on the first trigger and reused afterwards.
	/// </summary>
	Animator anim;

	#region Strange

	[Inject]
	public ModalCreditsAnimationIN modalCreditsAnimationIN{ get; set; }
	
	[Inject]
	public ModalCreditsAnimationOUT modalCreditsAnimationOUT{ get; set; }

	#endregion

	protected override void OnEnable()
	{
		base.OnEnable();

		modalCreditsAnimationIN.AddListener(OnAnimationIN);
		modalCreditsAnimationOUT.AddListener(OnAnimationOUT);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		modalCreditsAnimationIN.RemoveListener(OnAnimationIN);
		modalCreditsAnimationOUT.RemoveListener(OnAnimationOUT);
	}

	public void OnCloseClickButton()
	{
		PlayAnimationOUT();
	}

	#region EVENTS

	private void OnAnimationIN()
	{
		PlayAnimationIN();
	}

	private void OnAnimationOUT()
	{
		ClosePanel();
	}
	#endregion

	#region PRIVAT METHODS
	private void PlayAnimationIN()
	{
		if (anim == null)
			anim = gameObject.GetComponent<Animator>();

		anim.SetTrigger("AnimationIn");
	}
	private void PlayAnimationOUT()
	{
		if (anim == null)
			anim = gameObject.GetComponent<Animator>();

		anim.SetTrigger("AnimationOut");
	}

	private void ClosePanel()
	{
		gameObject.GetComponent<AppModalView>().Close();
	}
	#endregion
	#region IBackButtonListener implementation
	public void SubscribeToBackButtonEvent(){}
	public void UnSubscribeFromBackButtonEvent(){}

	public bool HandleBackButtonPress()
	{
		// Only starts the out animation; closing is deferred to the out-signal handler.
		PlayAnimationOUT();
		return(true);
	}
	#endregion
}
