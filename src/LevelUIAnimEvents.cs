/*
 * Turns the end of each level UI animation into a Strange signal. Every public method takes no
 * arguments and dispatches one injected signal with no payload, a shape that Unity animation
 * events can call by name. No state is kept, and each call only forwards, so the signal's
 * listeners decide what happens next. The injection framework must fill the [Inject] properties
 * before any of these methods runs, or Dispatch is called on a null property. Opening and closing
 * the same panel raise separate In and Out signals, so they can reach different listeners.
 */
using TabTale;
using strange.extensions.signal.impl;

public class LevelUIAnimEvents : GameView
{
	[Inject]
	public ObjectiveSlideInFinished objectiveSlideInFinished { get; set; } 

	[Inject]
	public BriefingFinished briefingFinished { get; set; } 

	[Inject]
	public EndScreenAnimationInFinished endScreenAnimationInFinished { get; set; }

	[Inject]
	public EndScreenAnimationOutFinished endScreenAnimationOutFinished { get; set; }

	[Inject]
	public ReviveAnimationInFinished reviveAnimationInFinished { get; set; }

	[Inject]
	public ReviveAnimationOutFinished reviveAnimationOutFinished { get; set; }


	[Inject]
	public PausePanelAnimationInFinished pausePanelAnimationInFinished { get; set; }

	[Inject]
	public PausePanelAnimationOutFinished pausePanelAnimationOutFinished { get; set; }

	[Inject]
	public StoryIntroAnimationInFinished storyIntroAnimationInFinished { get; set; }

	[Inject]
	public StoryIntroAnimationOutFinished storyIntroAnimationOutFinished { get; set; }

	[Inject]
	public ModalMysteryBoxRewardInFinished modalMysteryBoxRewardInFinished { get; set; }
	[Inject]
	public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }

	[Inject]
	public ModalMysteryBoxPrizeListInFinished modalMysteryBoxPrizeListInFinished { get; set; }

	[Inject]
	public ModalMysteryBoxPrizeListOutFinished modalMysteryBoxPrizeListOutFinished { get; set; }

	[Inject]
	public TutorialLevelAnimInFinised tutorialLevelAnimInFinised { get; set; }

	[Inject]
	public TutorialLevelAnimOutFinised tutorialLevelAnimOutFinised { get; set; }

	
	
	public void AnimEventObjectiveMsgSlideInFinished()
	{
		objectiveSlideInFinished.Dispatch ();

	}

	/// <summary>
	/// The objective message finishing its slide-out is reported as briefingFinished, not as a
	/// slide-out signal, so code waiting for the briefing to end starts once the message has left
	/// the screen.
	/// </summary>
	public void AnimEventObjectiveMsgSlideOutFinished()
	{
		briefingFinished.Dispatch ();
	}

	public void AnimEventEndScreenSlideInFinished()
	{
		endScreenAnimationInFinished.Dispatch ();
	}

	public void AnimEventEndScreenAnimationOutFinished() {
		endScreenAnimationOutFinished.Dispatch ();
	}

	public void AnimEventReviveAnimationInFinished() {
		reviveAnimationInFinished.Dispatch ();
	}
	
	public void AnimEventReviveAnimationOutFinished() {
		reviveAnimationOutFinished.Dispatch ();
	}


	public void AnimEventPausePanelAnimationInFinished() {
		pausePanelAnimationInFinished.Dispatch ();
	}
	
	public void AnimEventPausePanelAnimationOutFinished() {
		pausePanelAnimationOutFinished.Dispatch ();
	}
	public void AnimEventStoryIntroAnimationOutFinished() {
		storyIntroAnimationOutFinished.Dispatch ();
	}
	
	public void AnimEventStoryIntroAnimationInFinished() {
		storyIntroAnimationInFinished.Dispatch ();
	}

	public void AnimEventMysteryBoxRewardViewAnimationInFinished()
	{
		modalMysteryBoxRewardInFinished.Dispatch(); 
	}

	public void AnimEventMysteryBoxRewardViewAnimationOutFinished()
	{
		modalMysteryBoxRewardOutFinished.Dispatch();
	}

	public void AnimEventMysteryBoxPrizeListViewAnimationInFinished()
	{
		modalMysteryBoxPrizeListInFinished.Dispatch();
	}

	public void AnimEventMysteryBoxPrizeListViewAnimationOutFinished()
	{
		modalMysteryBoxPrizeListOutFinished.Dispatch();
	}

	/// <summary>
	/// The method and signal names keep the Finised spelling, and an animation event that names
	/// this method must match it exactly.
	/// </summary>
	public void AnimEventTutorialLevelAnimInFinised()
	{
		tutorialLevelAnimInFinised.Dispatch ();
	}

	public void AnimEventTutorialLevelAnimOutFinised()
	{
		tutorialLevelAnimOutFinised.Dispatch ();
	}
}
