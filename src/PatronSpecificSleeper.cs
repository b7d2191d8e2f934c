/*
 * Cycles a sleeper patron between awake and asleep on random durations from its config. Update
 * adds frame time to timer before running the state method; the awake clock pauses while the
 * patron is being fed, but the sleeping clock does not. When a duration is reached, the timer
 * resets, both durations are redrawn, the animator is triggered and the other state's method is
 * installed. Falling asleep ends any feeding in progress, and CanFeed refuses while asleep.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatronSpecificSleeper : IPatronSpecific {


	public enum SleeperState{
		AWAKE,
		SLEEPING
	}

	private delegate void Updater();

	private Patron patron;

	public SleeperState sleeperState;
	private float timer;

	private Updater updater;
	private Updater updaterActiveOnLevelEnd;
	private Dictionary<SleeperState, Updater> stateUpdaters = new Dictionary<SleeperState, Updater>();
	private float sleepingDuration;
	private float awakeDuration;

	public PatronSpecificSleeper(Patron patron){
		this.patron = patron;

		updater += Empty;
		sleeperState = SleeperState.AWAKE;

		RandomizeDurations();
		ResetTimer();
	}

	private void Empty(){}

	public void Update(){
		IncreaseTimer();
		updater();
	}

	private void IncreaseTimer(){
		// For example, with awakeDuration at 5 s, a patron fed for 2 s of that time stays awake
		// for 7 s of play.
		if (sleeperState == SleeperState.SLEEPING || (sleeperState == SleeperState.AWAKE && !patron.isFeeding()))
			timer+= Time.deltaTime;
	}

	private void ResetTimer(){
		timer = 0f;
		RandomizeDurations();
	}

	private void RandomizeDurations(){
		sleepingDuration = Random.Range(patron.config.timeSpentAsleep.min, patron.config.timeSpentAsleep.max);
		awakeDuration = Random.Range(patron.config.timeSpentAwake.min, patron.config.timeSpentAwake.max);
	}

	public void AwakeUpdater(){
		if (timer >= awakeDuration){
			ResetTimer();
			sleeperState = SleeperState.SLEEPING;
			patron.animator.SetTrigger("sleep");
			ToggleUpdater(SleepingUpdater);
			// A feed in progress is ended with false once the patron is asleep.
			if(patron.isFeeding()){
				Game.game.hero.StopFeeding(false);
			}
		}
	}

	public void SleepingUpdater(){
		if (timer >= sleepingDuration){
			ResetTimer();
			patron.animator.SetTrigger("awaken");
			sleeperState = SleeperState.AWAKE;
			ToggleUpdater(AwakeUpdater);
		}
	}

	public bool OverrideArrival(){
		return false;
	}

	public bool CanFeed(){
		return sleeperState == SleeperState.AWAKE;
	}

	public void FeedingUpdate(){}

	public void EndFeeding(bool feedCycleFinished){
	}

	private void ToggleUpdater(Updater newUpdater){
		updater -= Empty;
		updater -= AwakeUpdater;
		updater -= SleepingUpdater;
		updater += newUpdater;
	}

	public void OnGameplayStarted(){
		ToggleUpdater(AwakeUpdater);
	}

	/// <summary>
	/// Remembers the running state method so that a revive reinstalls the same state's updater.
	/// </summary>
	public void OnLevelEnded(){
		updaterActiveOnLevelEnd = updater;
		ToggleUpdater(Empty);
	}

	public void OnReviveSuccess(){
		ToggleUpdater (updaterActiveOnLevelEnd);
	}
}
