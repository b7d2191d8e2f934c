/*
 * Shows the energy-restored notice: it translates its labels, plays the in animation when its
 * start signal arrives, and closes as soon as the player taps close, presses back or the app
 * changes focus. Every close path calls the out-finished handler directly, so no out animation
 * runs first.
 */
using UnityEngine;
using UnityEngine.UI;
using UBER;
using TabTale;

public class ModalPopupEnergyRestored : BaseModalView, IBackButtonListener
{
    [Inject]
    public EnergyRestoredPopupAnimationOutFinished energyRestoredPopupAnimationOutFinished { get; set; }

    [Inject]
    public EnergyRestoredPopupModalStarted energyRestoredPopupModalStarted { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    /// <summary>
    /// Fetched lazily from this GameObject the first time the start signal arrives.
    /// </summary>
    Animator animator;

    public Text title;
    public Text okButton;

    private void Translate()
    {
        title.text = GameLocalization.Get("energyRestoredPopupTitle");
        okButton.text = GameLocalization.Get("commonOk");
    }

    override protected void Awake()
    {
        base.Awake();
        Translate();
        energyRestoredPopupModalStarted.AddListener(OnNotificationPopupModalStarted);
    }

    override protected void Start()
    {
        energyRestoredPopupAnimationOutFinished.AddListener(OnNotificationPopupAnimationOutFinished);
    }

    /// <summary>
    /// Left empty on purpose; this view subscribes to its signals directly in Awake and Start and
    /// unsubscribes in OnDestroy.
    /// </summary>
    override protected void AddListeners()
    {  }

    override protected void RemoveListeners()
    { }

    override protected void OnDestroy()
    {
        base.OnDestroy();
        energyRestoredPopupAnimationOutFinished.RemoveListener(OnNotificationPopupAnimationOutFinished);
        energyRestoredPopupModalStarted.RemoveListener(OnNotificationPopupModalStarted);
    }

    public void OnClickHandlerClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        OnNotificationPopupAnimationOutFinished();
    }

    private void OnNotificationPopupModalStarted()
    {
        if (animator == null)
        {
            animator = base.gameObject.GetComponent<Animator>();
        }

        animator.SetTrigger("AnimationIn");
    }

    private void OnNotificationPopupAnimationOutFinished()
    {
        base.gameObject.GetComponent<AppModalView>().Close();
    }

    public void SubscribeToBackButtonEvent()
    { }

    public void UnSubscribeFromBackButtonEvent()
    { }

    public bool HandleBackButtonPress()
    {
        OnNotificationPopupAnimationOutFinished();
        return true;
    }

    /// <summary>
    /// Unity calls this both when focus is gained and when it is lost; inFocus is ignored, so
    /// either change closes the popup.
    /// </summary>
    void OnApplicationFocus(bool inFocus)
    {
        OnNotificationPopupAnimationOutFinished();        
    }
}
