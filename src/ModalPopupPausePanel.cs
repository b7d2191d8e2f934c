/*
 * Runs an in-level pause modal with resume, quit, and music and sound toggles. reasonForClose
 * records the chosen exit; it is reset to NONE when the panel starts, and once set it blocks
 * further resume or quit presses, so only the first choice counts. After the out animation
 * finishes, the panel's buttons are made non-interactive, the modal closes and the stored reason
 * picks the next step: a big countdown modal for resume or a GoToMap dispatch for quit. The toggle
 * visuals are re-synced from the sound manager's mute state each time the panel starts.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Services.Localization;

public class ModalPopupPausePanel : BaseModalView,IBackButtonListener {

    [Inject] public PausePanelAnimationInFinished pausePanelAnimationInFinished { get; set; }
    [Inject] public PausePanelAnimationOutFinished pausePanelAnimationOutFinished { get; set; }
    [Inject] public GoToMap goToMap { get; set;}
    [Inject] public PausePanelModalStarted pausePanelModalStarted { get; set; }
    [Inject] public BigCountdownModalStarted bigCountdownModalStarted { get; set; }
    [Inject] public SoundManager soundManager {get;set;}
    [Inject] public QuitAppModalOpen quitAppModalOpen { get; set; }
    [Inject] public QuitAppModalStarted quitAppModalStarted { get; set; }
    [Inject] public IModalityManager modalityManager {get;set;}

    public Sprite musicOn;
    public Sprite musicOff;
    public Sprite soundOn;
    public Sprite soundOff;
    /// <summary>
    /// normalBlueButton backs an unmuted toggle and darkBlueButton a muted one.
    /// </summary>
    public Sprite normalBlueButton;
    public Sprite darkBlueButton;

    public Image musicButtonIcon;
    public Image soundButtonIcon;

    public Image musicButtonBg;
    public Image soundButtonBg;

    public Text topTitle;
    public Text quitButtonText;
    public Text continueButtonText;

    Animator animator;

    public enum ReasonForClose
    {
        NONE,
        RESUME,
        QUIT
    }

    /// <summary>
    /// NONE means no exit has been chosen yet. OnPausePanelModalStarted resets it so a reused panel
    /// accepts a new choice.
    /// </summary>
    ReasonForClose reasonForClose = ReasonForClose.NONE;

    private void Translate()
    {
        topTitle.text           = GameLocalization.Get("pauseScreenTitle");
        quitButtonText.text     = GameLocalization.Get("pauseScreenQuitButton");
        continueButtonText.text = GameLocalization.Get("pauseScreenContinueButton");
    }

    protected override void Awake()
    {
        base.Awake();
        Translate();
        // Subscribed in Awake, before Start adds the animation listeners. All three are removed in
        // OnDestroy.
        pausePanelModalStarted.AddListener(OnPausePanelModalStarted);
    }

    protected override void Start()
    {
        base.Start();

        pausePanelAnimationInFinished.AddListener(OnPausePanelAnimationInFinished);
        pausePanelAnimationOutFinished.AddListener(OnPausePanelAnimationOutFinished);

    }

    public void OnDestroy()
    {
        pausePanelAnimationInFinished.RemoveListener(OnPausePanelAnimationInFinished);
        pausePanelAnimationOutFinished.RemoveListener(OnPausePanelAnimationOutFinished);
        pausePanelModalStarted.RemoveListener(OnPausePanelModalStarted);
    }

    /// <summary>
    /// Sets interactable on each transform returned by GetChildren that carries a Button;
    /// transforms without a Button are skipped.
    /// </summary>
    private void EnablingAllButtonsOnPanel(GameObject panel, bool enable)
    {
        foreach(Transform child in panel.transform.GetChildren())
        {
            if(child.gameObject.GetComponent<Button>() != null)
            {
                child.gameObject.GetComponent<Button>().interactable = enable;
            }
        }
    }

    public void SubscribeToBackButtonEvent() { }

    public void UnSubscribeFromBackButtonEvent() { }

    public bool HandleBackButtonPress()
    {
        // Back behaves exactly like the resume button, including its guard, and always reports the
        // press as handled.
        OnClickHandlerResume();

        return true;
    }

    public void OnClickHandlerResume()
    {
        // Ignores a second resume or quit press during the out animation, so the first reason is
        // kept and the trigger is not set twice.
        if(reasonForClose != ReasonForClose.NONE)
        {
            return;
        }
        animator.SetTrigger("AnimationOut");
        reasonForClose = ReasonForClose.RESUME;
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
    }

    public void OnClickHandlerQuit()
    {
        if(reasonForClose != ReasonForClose.NONE)
        {
            return;
        }
        animator.SetTrigger("AnimationOut");
        reasonForClose = ReasonForClose.QUIT;
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        // Quitting reduces energy and reports the quit right away, before the out animation
        // finishes.
        Game.game.ReduceEnergy();
        Game.game.ReportQuitToAnalytics();
    }

    public void OnClickHandlerToggleMusic()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

        // Flips the music layer based on its current mute state. The visual update then re-reads
        // that state so the icon matches the actual result.
        if(soundManager.IsLayerMuted(SoundLayer.Music))
        {
            soundManager.UnMuteSoundLayer(SoundLayer.Music);
        }else
        {
            soundManager.MuteSoundLayer(SoundLayer.Music);
        }

        UpdateMusicButtonVisual();
    }

    /// <summary>
    /// Muted shows the dark background and the off icon; unmuted shows the normal background and
    /// the on icon. SetNativeSize resizes the icon to whichever sprite was assigned.
    /// </summary>
    public void UpdateMusicButtonVisual()
    {
        if(soundManager.IsLayerMuted(SoundLayer.Music) == true)
        {
            musicButtonBg.sprite        = darkBlueButton;
            musicButtonIcon.sprite      = musicOff;
            musicButtonIcon.SetNativeSize();
        }
        else
        {
            musicButtonBg.sprite = normalBlueButton;
            musicButtonIcon.sprite = musicOn;
        }
        musicButtonIcon.SetNativeSize();
    }

    public void OnClickHandlerToggleSound()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

        // Same toggle pattern as music, applied to the Main layer.
        if(soundManager.IsLayerMuted(SoundLayer.Main))
        {
            soundManager.UnMuteSoundLayer(SoundLayer.Main);
        }
        else
        {
            soundManager.MuteSoundLayer(SoundLayer.Main);
        }

        UpdateSoundButtonVisual();
    }

    public void UpdateSoundButtonVisual()
    {

        if(soundManager.IsLayerMuted(SoundLayer.Main) == true)
        {
            soundButtonBg.sprite    = darkBlueButton;
            soundButtonIcon.sprite  = soundOff;
        }
        else
        {
            soundButtonBg.sprite    = normalBlueButton;
            soundButtonIcon.sprite  = soundOn;
        }
        soundButtonIcon.SetNativeSize();
    }

    /// <summary>
    /// Resets reasonForClose, fetches the Animator on first use and syncs both toggle visuals.
    /// </summary>
    private void OnPausePanelModalStarted()
    {
        reasonForClose = ReasonForClose.NONE;
        if(animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }

        animator.SetTrigger("AnimationIn");
        UpdateMusicButtonVisual();
        UpdateSoundButtonVisual();
    }

    private void OnPausePanelAnimationInFinished()
    {
        // Buttons become interactable once the in animation has finished.
        EnablingAllButtonsOnPanel(gameObject,true);
    }

    private void OnPausePanelAnimationOutFinished()
    {
        // Buttons are made non-interactive before the modal closes; the next in-animation finish
        // makes them interactable again.
        EnablingAllButtonsOnPanel(gameObject,false);

        AppModalView modalView = gameObject.GetComponent<AppModalView>();
        modalView.Close();

        // With NONE, the panel only closes; RESUME opens the countdown modal, and QUIT leaves the
        // level for the map.
        if(reasonForClose == ReasonForClose.RESUME )
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/BigCountdown",IModalMaskType.Masked), true, false);
            bigCountdownModalStarted.Dispatch(0);
        }
        else if(reasonForClose == ReasonForClose.QUIT)
        {
            goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.QUIT);
        }
    }
}
