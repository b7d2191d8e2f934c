/*
 * Cycles an alien patron to a random free seat after each completed feed cycle. EndFeeding starts
 * the teleport. The per-frame Updater delegate then runs a small state machine: TELEPORTING_OUT
 * hides the visual halfway through the particle effect and moves the patron once the effect ends,
 * and TELEPORTING_IN shows it again halfway before returning to DEFAULT. The delegate stays on
 * Empty until OnGameplayStarted. OnLevelEnded parks it on Empty and remembers the running updater,
 * so OnReviveSuccess can restore it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatronSpecificAlien : IPatronSpecific {

	private Patron patron;

	public enum AlienState{
		DEFAULT,
		TELEPORTING_OUT,
		TELEPORTING_IN
	}

	private delegate void Updater();
	private Updater updater;
	private Updater updaterActiveOnLevelEnd;
	/// <summary>
	/// Maps each state to its updater; SwitchState uses it to unsubscribe the old state's method
	/// and subscribe the new one, so the delegate carries the current state's method.
	/// </summary>
	private Dictionary<AlienState, Updater> stateUpdaters = new Dictionary<AlienState, Updater>();
	private AlienState alienState;

	private float teleportOutTime;
	private float hidePatronTime;
	private float showPatronTime;
	private float teleportInTime;

	private ParticleSystem teleportParticleSystem;

	private float timer;

	public PatronSpecificAlien(Patron patron){
		this.patron = patron;

		alienState = AlienState.DEFAULT;
		stateUpdaters[AlienState.DEFAULT] = DefaultUpdater;
		stateUpdaters[AlienState.TELEPORTING_IN] = TeleportingInUpdater;
		stateUpdaters[AlienState.TELEPORTING_OUT] = TeleportingOutUpdater;

		teleportParticleSystem = patron.teleportFX.GetComponent<ParticleSystem>();
		teleportParticleSystem.transform.position = patron.visual.transform.position;
		// Both phases last one run of the particle effect, and the visual swaps at its midpoint: a
		// 2 s effect hides the patron at 1 s and moves it after 2 s.
		teleportOutTime = teleportParticleSystem.duration;
		hidePatronTime = teleportOutTime/2f;
		teleportInTime = teleportParticleSystem.duration;
		showPatronTime = teleportInTime / 2f;
		updater += Empty;
	}

	public void Update(){
		updater();
	}

	public void Empty(){}

	/// <summary>
	/// Unsubscribes all four known updaters before adding the new one, so of these only newUpdater
	/// is left running.
	/// </summary>
	private void ToggleUpdater(Updater newUpdater){
		updater -= Empty;
		updater -= DefaultUpdater;
		updater -= TeleportingInUpdater;
		updater -= TeleportingOutUpdater;
		updater += newUpdater;
	}

	public void DefaultUpdater(){
		IncreaseTimer();
	}

	private void IncreaseTimer(){
		// This adds the scaled frame time, so the timer counts seconds at normal speed: a 2 s
		// effect lasts 2 seconds.
		timer += Time.deltaTime;
	}

	public void ResetTimer(){
		timer = 0f;
	}

	/// <summary>
	/// The hero leaves first, then the effect starts at the current spot and the timer restarts for
	/// the out phase.
	/// </summary>
	public void StartTeleporting(){
		Game.game.hero.LeavePatron();
		playTeleportFX();
		SwitchState(AlienState.TELEPORTING_OUT);
		ResetTimer();
	}

	public void TeleportingOutUpdater(){
		IncreaseTimer();
		// Because of the else-if, hiding and moving happen on different frames; once the visual is
		// hidden, later frames reach the move branch.
		if (timer > hidePatronTime && patron.visual.gameObject.activeSelf)
			patron.visual.gameObject.SetActive(false);
		else if(timer > teleportOutTime){
			var oldSeat = patron.seat;
			// PickEmptySeat only returns seats with no patron, and the old seat still holds this
			// patron, so the loop normally ends after one pick. If no seat is free, the patron is
			// put back and the method returns with the state unchanged, so the move is tried again
			// on the next frame.
			while(patron.seat == oldSeat){
				patron.seat = PickEmptySeat();
				if (patron.seat == null) {
					Debug.LogError ("LEVEL DESIGN ERROR: No free seats for alien to teleport to!");
					patron.seat = oldSeat;
					return;
				}
			}
			// The seat links are swapped only after a new seat is found: the old seat is cleared
			// and the new one claims the patron.
			oldSeat.patron = null;

			patron.seat.patron = patron;

			var pos = patron.seat.transform.position;
			patron.transform.position = pos;
			// Depth follows the seat's y: a seat at y = 2 gives z = 1 + 2 * 5 = 11.
			var visualPos = new Vector3(pos.x, pos.y, 1 + pos.y * 5);
			patron.visual.transform.position = visualPos;
			ResetTimer();
			playTeleportFX();
			SwitchState(AlienState.TELEPORTING_IN);

			patron.patronStateHUD.transform.position = patron.seat.transform.position;
			// Listeners hear of the move only after position, state and HUD are updated.
			patron.teleportationSucceeded.Dispatch(patron, patron.seat);
		}
	}

	public void TeleportingInUpdater(){
		IncreaseTimer();
		if (timer > showPatronTime && !patron.visual.gameObject.activeSelf)
			patron.visual.gameObject.SetActive(true);
		else if (timer > teleportInTime)
			SwitchState(AlienState.DEFAULT);
	}

	/// <summary>
	/// Removes the current state's method before alienState changes, since the dictionary lookup
	/// needs the old key.
	/// </summary>
	public void SwitchState(AlienState newState){
		DevDebug.Log("ALIEN: " + alienState.ToString() + " => " + newState.ToString());
		if (updater != null) 
			updater -= stateUpdaters[alienState];
		alienState = newState;
		updater += stateUpdaters[newState];
	}

	private void playTeleportFX(){
		teleportParticleSystem.transform.position = patron.visual.transform.position;
		teleportParticleSystem.gameObject.SetActive(false);
		teleportParticleSystem.gameObject.SetActive(true);
		teleportParticleSystem.startLifetime = teleportParticleSystem.startLifetime;
		patron.PlaySpecificPatronSound(CustomSoundMapping.Map.AlienBeam, false);
	}

	public bool OverrideArrival(){
		return false;
	}

	/// <summary>
	/// Feeding is allowed only while the hero sits at the alien's seat and no teleport is running.
	/// </summary>
	public bool CanFeed(){
		return (patron.seat == Game.game.hero.data.seat && alienState == AlienState.DEFAULT);
	}

	public void FeedingUpdate(){
		// Do nothing
	}

	public void EndFeeding(bool feedCycleFinished){
		if (feedCycleFinished)
			StartTeleporting();
	}

	/// <summary>
	/// Collects every seat without a patron and returns one at random, or null when none is free.
	/// </summary>
	public Seat PickEmptySeat(){
		var emptySeats = new List<Seat>();
		foreach (var item in Game.game.allSeats) {
			if (item.patron == null)
				emptySeats.Add(item);
		}
		if (emptySeats.Count == 0)
			return null;
		int index = Random.Range(0, emptySeats.Count);
		return emptySeats[index];
	}

	public void OnGameplayStarted(){
		ToggleUpdater(DefaultUpdater);
	}

	/// <summary>
	/// Keeps the running updater so that a revive resumes the same phase, for example mid-teleport.
	/// </summary>
	public void OnLevelEnded(){
		updaterActiveOnLevelEnd = updater;
		ToggleUpdater(Empty);
	}

	public void OnReviveSuccess (){
		ToggleUpdater (updaterActiveOnLevelEnd);	
	}
}
