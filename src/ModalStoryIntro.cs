/*
 * Plays a sequence of story images as a modal, alternating between two image holders so one frame
 * can animate out while the next animates in. Signals drive the loop. The started signal sets the
 * next sprite and triggers its in-animation. The in-finished signal starts a timed wait in the
 * per-frame delegate, and after that wait the frame fades, animates out and either restarts the
 * loop or finishes. The finish path, also reached by skip or back, fades the background, closes
 * the modal and resets the counters so the story replays from frame zero.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ModalStoryIntro : BaseModalView, IBackButtonListener
{

    public List<Sprite> frames;
    /// <summary>
    /// Two holders used alternately: even frame indices go to the first and odd ones to the second,
    /// so both entries must exist.
    /// </summary>
    public List<Image> frameHolder;
    /// <summary>
    /// Animators matching frameHolder by position; a null slot is filled on first use from the
    /// holder's own GameObject.
    /// </summary>
    public List<Animator> animateHolder;

    private int numberOfFrames = 0;
    private int nextFrame = 0;
    /// <summary>
    /// Seconds a frame stays fully shown before it fades, counted in scaled time by
    /// WaitForNextScrean.
    /// </summary>
    float waitTime = 2.25f;
    private bool isFinishStory = false;
    private bool isStartedStory = false;
    /// <summary>
    /// Lets SkipAndFinishStory send the finish signal once per playthrough; only ResetParametars
    /// clears it.
    /// </summary>
    private bool skipIsClicked = false;
    private bool ignoreTimeScale = true;
    /// <summary>
    /// Per-frame work invoked from Update; IdleFun is added in Start so the delegate is not null
    /// when invoked, while WaitForNextScrean is attached and detached as frames progress.
    /// </summary>
    private Updater updater;

    [Inject]
    public StoryIntroModalStarted storyIntroModalStarted { get; set; }
    [Inject]
    public StoryIntroAnimationInFinished storyIntroAnimationInFinished { get; set; }
    [Inject]
    public StoryIntroAnimationOutFinished storyIntroAnimationOutFinished { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

    protected override void Awake()
    {
        base.Awake();

        // These three listeners form the whole frame loop, and OnDestroy removes the same three.
        storyIntroModalStarted.AddListener(OnStartStoryIntro);
        storyIntroAnimationInFinished.AddListener(OnAnimationInStoryIntro);
        storyIntroAnimationOutFinished.AddListener(OnAnimationOutStoryIntro);
        numberOfFrames = frames.Count;
    }

    protected override void Start()
    {
        base.Start();
        updater += IdleFun;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        storyIntroModalStarted.RemoveListener(OnStartStoryIntro);
        storyIntroAnimationInFinished.RemoveListener(OnAnimationInStoryIntro);
        storyIntroAnimationOutFinished.RemoveListener(OnAnimationOutStoryIntro);
    }

    /// <summary>
    /// Disabling mid-story resets it, so the next opening starts from a reset state instead of a
    /// half-played frame.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        if (isStartedStory)
        {
            ResetParametars();
        }
    }

    #region BackButton

    public void SubscribeToBackButtonEvent()
    {

    }
    public void UnSubscribeFromBackButtonEvent()
    {

    }
    public bool HandleBackButtonPress()
    {
        // Back acts like skip but without the skipIsClicked check, so each press sends the finish
        // signal again; detaching the wait first stops the current frame from fading.
        updater -= this.WaitForNextScrean;
        skipIsClicked = true;
        isFinishStory = true;
        storyIntroAnimationOutFinished.Dispatch();
        return true;

    }
    #endregion BackButton


    public void OnSkipButtonClick()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        SkipAndFinishStory();
        
    }

    public void BLAblaOPET()
    {
        storyIntroModalStarted.Dispatch();
    }

    void Update()
    {
        updater();
    }

    #region Event_callback

    void OnStartStoryIntro()
    {
        PlayFrame(GetAnimateHolder(nextFrame));
    }

    void OnAnimationInStoryIntro()
    {
        // Starts the display timer only while a frame remains, and marks the story as started so a
        // disable resets it.
        if (isNextFrame())
        {
            isStartedStory = true;
            updater += WaitForNextScrean;
        }
    }

    void OnAnimationOutStoryIntro()
    {
        // On finish the pending wait is dropped and the background fades. Otherwise the holder
        // matching nextFrame's parity, already advanced by GetOutImage, returns to full alpha in
        // 0.1 seconds: after frame 0 ends nextFrame is 1, so the second holder is restored.
        if (isFinishStory)
        {
            updater -= WaitForNextScrean;
            FadeOutBlackScreen();
            
        }
        else if (nextFrame % 2 == 0)
            frameHolder[0].CrossFadeAlpha(1, 0.1f, ignoreTimeScale);
        else
            frameHolder[1].CrossFadeAlpha(1, 0.1f, ignoreTimeScale);
    }
    #endregion Event_callback

    private void PlayFrame(Animator panel)
    {
        if (isNextFrame() && panel != null)
        {
            panel.SetTrigger("AnimationIn");
        }
    }

    /// <summary>
    /// Picks the holder by index parity, assigns frames[index] as its sprite and returns its
    /// Animator; for example index 3 is odd, so the second holder gets frames[3].
    /// </summary>
    private Animator GetAnimateHolder(int index)
    {
        Animator animLocal = null;
        if (index % 2 == 0)
        {
            if (animateHolder[0] == null)
            {
                animateHolder[0] = frameHolder[0].GetComponent<Animator>();
            }
            frameHolder[0].sprite = frames[index];
            animLocal = animateHolder[0];
        }
        else
        {
            if (animateHolder[1] == null)
            {
                animateHolder[1] = frameHolder[1].GetComponent<Animator>();
            }
            frameHolder[1].sprite = frames[index];
            animLocal = animateHolder[1];
        }
        return animLocal;
    }

    private float waitTimer;
    private void WaitForNextScrean()
    {
        // The check runs before the increment. At 60 frames per second, about 0.0167 seconds each,
        // the 2.25-second wait ends after roughly 135 calls. It then detaches itself and fades the
        // current frame if one remains.
        if (waitTimer >= waitTime)
        {
            updater -= WaitForNextScrean;
            waitTimer = 0;
            if (isNextFrame())
                FadeOutFrameImageScreen(0);
        }
        waitTimer += Time.deltaTime;
    }

    private bool isNextFrame()
    {
        bool isNext = true;

        // True while nextFrame is a valid index: with four frames, 0 to 3 pass and 4 fails; with
        // no frames every call is false and nothing plays.
        if (nextFrame > (numberOfFrames - 1))
        {
            isNext = false;
        }
        return isNext;
    }

    private void FadeOutFrameImageScreen(int indexLoc = 0)
    {
        // The argument is replaced by nextFrame, so the faded holder always matches the current
        // frame's parity.
        indexLoc = nextFrame;
        if (indexLoc % 2 == 0)
        {
            frameHolder[0].CrossFadeAlpha(0f, 0.5f, ignoreTimeScale);
            // Started by name so ResetParametars can stop it by the same name; the 0.5-second wait
            // matches the alpha fade.
            StartCoroutine("waitToFadeOut1");
        }
        else
        {
            frameHolder[1].CrossFadeAlpha(0f, 0.5f, ignoreTimeScale);
            StartCoroutine("waitToFadeOut2");
        }
    }

    private IEnumerator<WaitForSeconds> waitToFadeOut1()
    {
        yield return new WaitForSeconds(.5f);
        GetOutImage();
    }

    private IEnumerator<WaitForSeconds> waitToFadeOut2()
    {
        yield return new WaitForSeconds(.5f);
        GetOutImage();
    }

    private void GetOutImage()
    {
        // Fetching the holder again reassigns the same sprite; the out-animation starts before
        // nextFrame advances, then the loop either continues or finishes.
        Animator anim = GetAnimateHolder(nextFrame);
        anim.SetTrigger("AnimationOut");

        nextFrame++;
        if (isNextFrame())
        {
            storyIntroModalStarted.Dispatch();
        }
        else
        {
            SkipAndFinishStory();
        }
    }

    void FadeOutBlackScreen()
    {
        Image background = this.gameObject.GetComponent<Image>();
        // The background fades over 2.5 seconds, but waitToFadeBlackOut closes the modal after one
        // second.
        background.CrossFadeAlpha(0f, 2.5f, ignoreTimeScale);
        StartCoroutine("waitToFadeBlackOut");

    }

    private IEnumerator<WaitForSeconds> waitToFadeBlackOut()
    {
        yield return new WaitForSeconds(1f);
        this.gameObject.GetComponent<AppModalView>().Close();
        ResetParametars();
    }

    private void SkipAndFinishStory()
    {
        if (!skipIsClicked)
        {
            skipIsClicked = true;
            isFinishStory = true;
            storyIntroAnimationOutFinished.Dispatch();
        }
    }

    private void ResetParametars()
    {
        skipIsClicked = false;
        // Pending fades and the close are stopped first so none of them fires after the reset.
        StopCoroutine("waitToFadeOut1");
        StopCoroutine("waitToFadeOut2");
        StopCoroutine("waitToFadeBlackOut");
        numberOfFrames = frames.Count;
        nextFrame = 0;
        updater -= this.WaitForNextScrean;
        isStartedStory = false;
        isFinishStory = false;
        // Both animators jump to the start of their states, and all three images return to full
        // alpha within 0.01 seconds.
        animateHolder[0].Play("AnimationIn", -1, 0f);
        animateHolder[1].Play("AnimationOut", -1, 0f);

        frameHolder[0].CrossFadeAlpha(1f, 0.01f, ignoreTimeScale);
        frameHolder[1].CrossFadeAlpha(1f, 0.01f, ignoreTimeScale);
        Image background = this.gameObject.GetComponent<Image>();
        background.CrossFadeAlpha(1f, 0.01f, ignoreTimeScale);
    }

    private void IdleFun() { }
    private delegate void Updater();

}
