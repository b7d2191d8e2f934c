using TabTale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Purchase-restore notice with no buttons beyond close; it also closes on any focus change.
/// </summary>
public class ModalPopupRestoringPurchases : BaseModalView, IBackButtonListener
{
	private Animator animator;

	public Text title;

	[Inject]
	public RestoringPurchasesPopupModalStarted restoringPurchasesPopupModalStarted { get; set; }
    [Inject]
    public RestoringPurchasesCloseModal restoringPurchasesCloseModal { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }
    
    private void Translate()
    {
        title.text = GameLocalization.Get("restoringPurchasesPopupTitle");
    }

	protected override void Awake ()
	{
		base.Awake ();
        Translate();

		this.restoringPurchasesPopupModalStarted.AddListener(OnRestoringPurchasesPopupModalStarted);
        this.restoringPurchasesCloseModal.AddListener(ClosePopup);
	}

	protected override void Start ()
	{
	}

	/// <summary>
	/// Left empty so the base class does not attach listeners; the listeners here are added in
	/// Awake instead.
	/// </summary>
	protected override void AddListeners ()
	{
        // avoid event listener because of interference with OnPanelAnimationin (play sound before the animations)
	}

	/// <summary>
	/// Listeners added in Awake are removed here rather than in OnDestroy.
	/// </summary>
	protected override void RemoveListeners ()
	{
        this.restoringPurchasesPopupModalStarted.RemoveListener(OnRestoringPurchasesPopupModalStarted);
        this.restoringPurchasesCloseModal.RemoveListener(ClosePopup);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	public void OnClickHandlerClose()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuClose, SoundLayer.Main);
        ClosePopup();
	}

    public void OnRestoringPurchasesPopupModalStarted()
    {
    }

	public void ClosePopup()
	{
		this.gameObject.GetComponent<AppModalView> ().Close ();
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

	public bool HandleBackButtonPress ()
	{
		ClosePopup();
		return true;
	}

	#endregion

    // used for when the user touches ads and the view app webcontroller
    private void OnApplicationFocus(bool inFocus)
    {
        ClosePopup();
    }

}
