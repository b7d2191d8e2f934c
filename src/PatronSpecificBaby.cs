/*
 * Drives a baby patron through a loop of waiting, announcing and crying, each timed by a countdown
 * in timer. The constructor draws a random wait from the config's timeToSignal range. When it runs
 * out, the baby announces for signalDuration, then cries for three seconds while an alert is
 * dispatched and a looping sound plays, then calms down and draws a new wait. Arriving while it
 * announces calms it early, and each FeedingUpdate redraws the countdown.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatronSpecificBaby : IPatronSpecific {

	public enum BabyState{
		DEFAULT,
		ANNOUNCING,
		CRYING
	}

	private delegate void Updater();
	private Patron patron;

	private BabyState babyState;

	private float timer;

	private Updater updater;
	private Dictionary<BabyState, Updater> stateUpdaters = new Dictionary<BabyState, Updater>();

	private static float cryingDuration = 3f;

	public PatronSpecificBaby(Patron patron){
		this.patron = patron;

		updater += Empty;
		babyState = BabyState.DEFAULT;
		stateUpdaters[BabyState.DEFAULT] = DefaultUpdater;
		stateUpdaters[BabyState.ANNOUNCING] = UpdateAnnouncing;
		stateUpdaters[BabyState.CRYING] = UpdateCrying;

		timer = Random.Range(patron.config.timeToSignal.min, patron.config.timeToSignal.max);
	}

	public void Update(){
		updater();
	}

	/// <summary>
	/// Counts down by frame time and reports true once the countdown drops below zero; for example,
	/// 0.5 s left and a 0.6 s frame returns true.
	/// </summary>
	public bool TimerUpdate(){
		timer -= Time.deltaTime;
		return timer < 0f;
	}

	/// <summary>
	/// Only Empty and DefaultUpdater are removed here; the ANNOUNCING and CRYING methods are left
	/// in place.
	/// </summary>
	private void ToggleUpdater(Updater newUpdater){
		updater -= Empty;
		updater -= DefaultUpdater;
		updater += newUpdater;
	}

	public void Empty(){}

	public void DefaultUpdater(){
		bool timedOut = TimerUpdate();
		if (timedOut)
			AnnounceCrying();
	}

	public void AnnounceCrying(){
		SwitchState(BabyState.ANNOUNCING);
		patron.animator.SetTrigger("announce");
		timer = patron.config.signalDuration;
	}

	public void UpdateAnnouncing(){
		bool timedOut = TimerUpdate();
		if (timedOut)
			StartCrying();
	}

	public void StartCrying(){
		SwitchState(BabyState.CRYING);
		patron.animator.SetTrigger("cry");
		patron.cryingFX.gameObject.SetActive(true);
		timer = cryingDuration;
		// The alert goes out once, when crying starts, and the sound loops until CalmDown stops
		// it.
		patron.alertWatcher.Dispatch(patron);
		patron.PlaySpecificPatronSound(CustomSoundMapping.Map.BabyCry, true);
	}

	public void UpdateCrying(){
		bool timedOut = TimerUpdate();
		if (timedOut){
			patron.cryingFX.gameObject.SetActive(false);
			CalmDown();
		}
	}

	public void CalmDown(){
		Debug.LogError("<color=aqua>BABY CALM</color>");
		SwitchState(BabyState.DEFAULT);
		patron.animator.SetTrigger("calm");
		timer = Random.Range(patron.config.timeToSignal.min, patron.config.timeToSignal.max);
		patron.StopSpecificPatronSound(CustomSoundMapping.Map.BabyCry);
	}

	public void SwitchState(BabyState newState){
		if (updater != null) 
			updater -= stateUpdaters[babyState];
		babyState = newState;
		updater += stateUpdaters[newState];
	}

	public bool OverrideArrival(){
		// An arrival during the announcement calms the baby before it cries and reports
		// achievement data; both paths return false, so the arrival is never overridden.
		if (babyState == BabyState.ANNOUNCING) {
			CalmDown();
			patron.ReportAchievementsData ();
			return false;
		}
		return false;
	}

	public bool CanFeed(){
		return true;
	}

	public void FeedingUpdate(){
		// Each call replaces the countdown with a fresh random wait, pushing back the next state
		// change.
		timer = Random.Range(patron.config.timeToSignal.min, patron.config.timeToSignal.max);
	}

	public void EndFeeding(bool feedCycleFinished){
	}

	public void OnGameplayStarted(){
		ToggleUpdater(DefaultUpdater);
	}

	public void OnLevelEnded(){
		ToggleUpdater(Empty);
	}

	public void OnReviveSuccess (){
		// Only a baby that is announcing or crying is reset; CalmDown switches it to DEFAULT, and
		// the toggle then leaves DefaultUpdater as the running method.
		if (babyState != BabyState.DEFAULT) {
			CalmDown();
			ToggleUpdater(DefaultUpdater);
			patron.cryingFX.gameObject.SetActive(false);
			patron.StopSpecificPatronSound(CustomSoundMapping.Map.BabyCry);
		}
	}
}
