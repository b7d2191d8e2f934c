/*
 * Makes a wizard patron vanish and reappear on random durations from its config, with a counting
 * timer whose visible clock pauses during feeding while the invisible clock always runs. Vanishing
 * hides the visual, the state HUD and any blocking emoticon, ends a feed in progress, and plays a
 * puff effect and a sound. Reappearing shows the visual, restores the emoticon if the patron is
 * still blocking, and plays the effect and a sound again. CanFeed allows feeding only while
 * visible. Level end parks the delegate on Empty, and a revive restores it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatronSpecificWizard : IPatronSpecific {

	private delegate void Updater();

	private Patron patron;

	public enum WizardState{
		VISIBLE,
		INVISIBLE
	}
	private WizardState wizardState;
	private float timer;

	private Updater updater;
	private Updater updaterActiveOnLevelEnd;
	private Dictionary<WizardState, Updater> stateUpdaters = new Dictionary<WizardState, Updater>();
	private float invisibleDuration;
	private float visibleDuration;

	public PatronSpecificWizard(Patron patron){
		this.patron = patron;

		updater += Empty;
		wizardState = WizardState.VISIBLE;

		RandomizeDurations();
		ResetTimer();
	}

	public void Empty(){}

	public void Update(){
		IncreaseTimer();
		updater();
	}

	private void IncreaseTimer(){
		if (wizardState == WizardState.INVISIBLE || (wizardState == WizardState.VISIBLE && !patron.isFeeding()))
			timer+= Time.deltaTime;
	}

	/// <summary>
	/// Both durations are redrawn on every reset, so each visible or invisible spell gets its own
	/// random length.
	/// </summary>
	private void ResetTimer(){
		timer = 0f;
		RandomizeDurations();
	}

	private void RandomizeDurations(){
		invisibleDuration = Random.Range(patron.config.timeSpentInvisible.min, patron.config.timeSpentInvisible.max);
		visibleDuration = Random.Range(patron.config.timeSpentInClass.min, patron.config.timeSpentInClass.max);
	}

	public void VisibleUpdater(){
		if (timer >= visibleDuration){
			ResetTimer();
			wizardState = WizardState.INVISIBLE;
			// The emoticon is hidden only for a blocking patron, and the same check on return
			// shows it again.
			if (patron.isBlocking ()) 
				patron.SetBlockingEmoticon (false);
			patron.patronStateHUD.SetActive(false);
			ToggleUpdater(InvisibleUpdater);
			if(patron.isFeeding())
				Game.game.hero.StopFeeding(false);
			playPuffFX();
			patron.PlaySpecificPatronSound (CustomSoundMapping.Map.WizardPoof, false);
			patron.visual.gameObject.SetActive(false);
		}
	}

	public void InvisibleUpdater(){
		if (timer >= invisibleDuration){
			ResetTimer();
			wizardState = WizardState.VISIBLE;
			if (patron.isBlocking ())
				patron.SetBlockingEmoticon (true);
			ToggleUpdater(VisibleUpdater);
			playPuffFX();
			patron.PlaySpecificPatronSound (CustomSoundMapping.Map.WizardVanish, false);
			patron.visual.gameObject.SetActive(true);
		}
	}

	public bool OverrideArrival(){
		return false;
	}

	public bool CanFeed(){
		return wizardState == WizardState.VISIBLE;
	}

	public void FeedingUpdate(){
		// No need here
	}

	public void EndFeeding(bool feedCycleFinished){
	}

	private void ToggleUpdater(Updater newUpdater){
		updater -= Empty;
		updater -= VisibleUpdater;
		updater -= InvisibleUpdater;
		updater += newUpdater;
	}

	private void playPuffFX(){
		patron.dissapearFX.position = patron.visual.transform.position;
		// The object is toggled off and on to replay the effect at the visual's current position.
		patron.dissapearFX.gameObject.SetActive(false);
		patron.dissapearFX.gameObject.SetActive(true);
	}

	public void OnGameplayStarted(){
		ToggleUpdater(VisibleUpdater);
	}

	public void OnLevelEnded(){
		updaterActiveOnLevelEnd = updater;
		ToggleUpdater(Empty);
	}

	public void OnReviveSuccess(){
		ToggleUpdater (updaterActiveOnLevelEnd);
	}
}
