/*
 * Drives one watcher's light beam as a per-frame state machine: an idle wait, a warning, a
 * spreading cone and spotlight, back-and-forth sweeps, closing, then idle again with a newly
 * picked beam. Update calls the `updater` delegate, which holds Empty before gameplay,
 * GamePlayUpdater while playing, and EndAnimationUpdater after the level ends. Signals such as
 * alerts, the ODIE power-up, Tom's run and dance, level end and revive interrupt the cycle by
 * switching `state`, swapping to the alert beam aimed at a patron, or shutting the beam off. All
 * steps share `state`, `timer` and `config`, and the handlers reset `timer` when they change
 * state. Init must run before PickBeam, which must run before any beam state reads `config`.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class WatcherBeam : TabTale.GameView {
	/// <summary>
	/// States dispatched by GamePlayUpdater; DANCING has no case there, so a dancing watcher does
	/// nothing per frame until an event moves it on.
	/// </summary>
	private enum State {
		IDLE,
		WARNING_OPEN,
		WARNING,
		WARNING_CLOSE,
		WAITING_TURN_FORWARD,
		SPREADING,
		SPREAD_TO_SWEEP_DELAY,
		SWEEPING,
		DELAY_BETWEEN_SWEEPS,
		DELAY_BEFORE_CLOSE,
		CLOSING,
		WAITING_TURN_TO_IDLE,
		CLOSING_FOR_ALERT,
		PREPARE_ALERT_BEAM,
		DISTRACTED,
		DANCING,
		WAITING_PRINCIPAL_HIDE,
		PRINCIPAL_LEFT_FOREVER,
	}

	/// <summary>
	/// Weighted choices for PickBeam: `beams` when the normal beam is current, `alertBeams` when
	/// the alert beam is.
	/// </summary>
	public System.Collections.Generic.List<WatcherBeamDescription> beams = new System.Collections.Generic.List<WatcherBeamDescription>();
	public System.Collections.Generic.List<WatcherBeamDescription> alertBeams = new System.Collections.Generic.List<WatcherBeamDescription>();
	/// <summary>
	/// Only one of these two beams is current at a time; ToggleBeamType hides the old one and shows
	/// the new one.
	/// </summary>
	public WatcherBeamConeAndSpotlight normalBeam;
	public WatcherBeamConeAndSpotlight alertBeam;
	/// <summary>
	/// Init treats a null warning animator as marking the principal watcher.
	/// </summary>
	public Animator warningAnimator;

	[HideInInspector]
	public Vector3 originalPosition;

	[HideInInspector]
	public bool isPrincipal;

	WatcherBeamConeAndSpotlight currentBeam;
	private State state;
	private Watcher watcher;
	private WatcherBeamConfigData config;
	/// <summary>
	/// Length parameter that Spreading grows toward: either config.lengthParam or a distance ratio
	/// from SetBeamToTable.
	/// </summary>
	private float targetLength;
	private float currentAngle;
	private float currentLength;
	private float currentWidth;

	/// <summary>
	/// Degrees per second while sweeping, sweepAngle / sweepTime; for example 60 / 2 gives 30.
	/// </summary>
	private float angularSpeed;
	/// <summary>
	/// Sign of the angle change during Sweeping: +1 or -1, flipped at each edge.
	/// </summary>
	private float direction = 1.0f;
	private float maxSwingHalfAngle;
	/// <summary>
	/// Seconds since the last ResetTimer, advanced once per frame by whichever updater is active;
	/// most states compare it with a config duration.
	/// </summary>
	private float timer;
	/// <summary>
	/// Idle seconds before a non-principal watcher warns; values at or below 0.01 keep it idle.
	/// </summary>
	private float beamAppearTime;
	private float oneBlinkTime;
	private float halfBlinkTime;
	private int blinkCount;
	/// <summary>
	/// Stops one visit to the Decide animator state from counting as several blinks; cleared
	/// whenever Mark Shown is seen.
	/// </summary>
	private bool warningDecideHandled;
	/// <summary>
	/// Seconds of idling before the principal appears; -1 means it never appears.
	/// </summary>
	private float nextPrincipalAppearanceTime;
	private int principalAppearanceCount;
	private bool tomDanceActivated;
	/// <summary>
	/// Offset from cone to spotlight at a length parameter of 1; SetLength scales it for whichever
	/// beam is current.
	/// </summary>
	private Vector3 initialLengthVector;
	private int sweepCount;
	private Vector2 alertBeamTarget;
	/// <summary>
	/// World distance from cone to spotlight measured in Start; SetBeamToTable divides a target
	/// distance by it to get a length parameter.
	/// </summary>
	private float defaultBeamLength;
	private bool odieDistractingJon;
	private bool distractionEndTriggered;
	/// <summary>
	/// Records that a dance must start once the ODIE distraction ends.
	/// </summary>
	private bool dancePending;
	/// <summary>
	/// Length of the "Mark Disappearing" clip, found in the watcher's animator controller; it stays
	/// 0 if no clip has that name.
	/// </summary>
	private float warningMarkDissapearDuration;

	[HideInInspector]
	public Patron lastTargetedPatron;

	private WatcherBeamConfigData principalBeamConfig;

	//Animator hashes
	int hashIdle = Animator.StringToHash("Idle");
	/// <summary>
	/// Compared with shortNameHash of the current animator state; hashIdle is compared with the
	/// tagHash instead.
	/// </summary>
	int hashWatching = Animator.StringToHash("Watching");
	int hashIdleToWatching = Animator.StringToHash("IdleToWatching");
	int hashWatchingToIdle = Animator.StringToHash("WatchingToIdle");
	int distractToIdleHash = Animator.StringToHash("DistractToIdle");
	int warningHiddenHash = Animator.StringToHash("Bubble Hidden");
	int warningAppearHash = Animator.StringToHash("Bubble Appear");
	int warningDisappearHash = Animator.StringToHash("Bubble Disappear");
	int warningMarkApearingHash = Animator.StringToHash("Mark Appearing");
	int warningMarkShownHash = Animator.StringToHash("Mark Shown");
	int warningMarkDissapearingHash = Animator.StringToHash("Mark Disappearing");
	int warningMarkDecideHash = Animator.StringToHash("Decide");
	int nermalTailIdleHash = Animator.StringToHash("Tail Idle");
	int nermalHiddenHash = Animator.StringToHash("Hidden");

	//Injects
	[Inject]
	public GameplayStarted gameplayStarted { get; set; }

	[Inject]
	public ReviveSuccess reviveSuccess { get; set; }

	[Inject]
	public LevelInitialized levelInitialized { get; set; }

	[Inject]
	public LevelWon levelWon { get; set; }

	[Inject]
	public LevelFailed levelFailed { get; set; }

	[Inject]
	public AlertWatcher alertWatcher { get; set; }

	[Inject]
	public OdieArrived odieArrived { get; set; }

	[Inject]
	public TomRunStarted tomRunStarted { get; set; }

	[Inject]
	public TomDanceStarted tomDanceStarted { get; set; }

	[Inject]
	public TomDanceEnded tomDanceEnded { get; set; }

	[Inject]
	public PowerUpStarted powerUpStarted { get; set; }

	[Inject]
	public PowerUpFinished powerUpFinished { get; set; }

	[Inject]
	public Caught caught { get; set; }

	[Inject]
	public TabTale.SoundManager soundManager { get; set; }

	[Inject]
	public WatcherWarningShown watcherWarningShown{ get; set; }

	[Inject]
	public WatcherSpreadingNormalBeam watcherSpreadingNormalBeam { get; set; }

	[Inject]
	public WatcherSpreadingAlertBeam watcherSpreadingAlertBeam { get; set; }

	/// <summary>
	/// Multicast delegate, so each subscribe step removes a handler before adding it to keep at
	/// most one copy of it.
	/// </summary>
	private delegate void Updater ();
	private Updater updater;

	/// <summary>
	/// Requires a Watcher on the parent, and takes the beam's length unit from the normal beam's
	/// pose at startup.
	/// </summary>
	protected override void Start () {
		base.Start ();

		AddListeners ();

		watcher = transform.parent.GetComponent<Watcher> ();
		defaultBeamLength = (normalBeam.spotlight.transform.position - normalBeam.cone.transform.position).magnitude;
		var c = watcher.animator.runtimeAnimatorController;
		for (var i = 0; i < c.animationClips.Length; ++i) {
			if (c.animationClips [i].name == "Mark Disappearing") {
				warningMarkDissapearDuration = c.animationClips[i].length;
				break;
			}
		}


		// Until gameplay starts, Update only invokes Empty.
		updater += Empty;
	}

	/// <summary>
	/// Resets per-level state; OnLevelInitialized calls it before PickBeam, which reads
	/// `isPrincipal` and `currentBeam`.
	/// </summary>
	void Init() {
        state = State.IDLE;
		// Both bounds near zero mean the principal never comes; otherwise the first appearance
		// time is drawn from the range.
		if (Game.game.level.principalFirstAppearance.min < 0.001f && Game.game.level.principalFirstAppearance.max < 0.001f)
		{
			nextPrincipalAppearanceTime = -1;
		} else {
			nextPrincipalAppearanceTime = Game.game.level.principalFirstAppearance.GetRandom();
		}
		principalAppearanceCount = 0;

		currentBeam = normalBeam;
		// Captured from the normal beam only, but SetLength also uses it when the alert beam is
		// current.
		initialLengthVector = currentBeam.spotlight.localPosition - currentBeam.cone.transform.localPosition;
		currentBeam.cone.gameObject.SetActive (false);
		currentBeam.spotlight.gameObject.SetActive (false);

		//reset updater to default
		updater -= Empty;
		updater += Empty;

		isPrincipal = warningAnimator == null;
		odieDistractingJon = false;
		tomDanceActivated = false;
		dancePending = false;
		lastTargetedPatron = null;
	}

	/// <summary>
	/// Weighted pick of an appear-time range: with weights 1 and 3 the sum is 4, and the integer
	/// Random.Range(0, 4) gives 0 to 3, so 0 picks the first range and 1 to 3 pick the second.
	/// </summary>
	private Range pickBeamAppearTime()
	{
		var allAppearTimes = Game.game.level.beamAppearTimes;
		if (allAppearTimes.Count == 0)
		{
			// With no entries, a zero range is returned.
			return new Range(0, 0);
		}
		var sumOfWeights = 0;
		foreach(var weightedAppearTimes in allAppearTimes)
		{
			sumOfWeights += weightedAppearTimes.Second;
		}

		var randomNumber = UnityEngine.Random.Range(0, sumOfWeights);
		int accumulatedWeights = 0;
		foreach(var weightedAppearTimes in allAppearTimes)
		{
			accumulatedWeights += weightedAppearTimes.Second;
			if (randomNumber < accumulatedWeights)
			{
				return weightedAppearTimes.First;
			}
		}

		// Reached when all weights sum to 0, because Random.Range(0, 0) returns 0 and no entry
		// then satisfies 0 < accumulated.
		return allAppearTimes[allAppearTimes.Count -1].First;
	}

	/// <summary>
	/// Subscribes to the thirteen signals that OnDestroy unsubscribes from.
	/// </summary>
	private void AddListeners () {

		base.AddListeners ();
        levelInitialized.AddListener (OnLevelInitialized);
		gameplayStarted.AddListener (OnGameplayStarted);
		reviveSuccess.AddListener (OnReviveSuccess);
		levelWon.AddListener (OnLevelWon);
		levelFailed.AddListener (OnLevelFailed);
		alertWatcher.AddListener (OnAlertWatcher);
		odieArrived.AddListener (OnOdieArrived);
		powerUpStarted.AddListener (OnPowerUpStarted);
		powerUpFinished.AddListener (OnPowerUpFinished);
		tomRunStarted.AddListener (OnTomRunStarted);
		tomDanceStarted.AddListener (OnTomDanceStarted);
		tomDanceEnded.AddListener (OnTomDanceEnded);
		caught.AddListener (OnCaught);
	}

	void OnDestroy () {

		base.OnDestroy();
        levelInitialized.RemoveListener (OnLevelInitialized);
		gameplayStarted.RemoveListener (OnGameplayStarted);
		reviveSuccess.RemoveListener (OnReviveSuccess);
		levelWon.RemoveListener (OnLevelWon);
		levelFailed.RemoveListener (OnLevelFailed);
		alertWatcher.RemoveListener (OnAlertWatcher);
		odieArrived.RemoveListener (OnOdieArrived);
		powerUpStarted.RemoveListener (OnPowerUpStarted);
		powerUpFinished.RemoveListener (OnPowerUpFinished);
		tomRunStarted.RemoveListener (OnTomRunStarted);
		tomDanceStarted.RemoveListener (OnTomDanceStarted);
		tomDanceEnded.RemoveListener (OnTomDanceEnded);
		caught.RemoveListener (OnCaught);
	}

	/// <summary>
	/// The principal always uses the game-wide principal config; other watchers make a
	/// float-weighted pick from the list that matches the current beam, so weights 2 and 1 with a
	/// draw of 2.5 pick the second entry.
	/// </summary>
	private void PickBeam(){
		if (isPrincipal) {
			Assert.AreNotEqual(Game.game.principalBeamConfig, null, "Principal beam config is missing");
			SetupBeam (Game.game.principalBeamConfig);
			return;
		}

		var beamsList = currentBeam == normalBeam ? beams : alertBeams;
		WatcherBeamDescription beamDescription = null;

		// The appear time is rolled again only for the normal beam, so preparing an alert beam
		// does not change when the next normal warning starts.
		if (currentBeam == normalBeam) {
			beamAppearTime = pickBeamAppearTime().GetRandom();
		}

		// Pick a random beam
		var totalWeight = 0f;
		foreach (var broadbeam in beamsList) {
			totalWeight += broadbeam.weight;
		}
		var randomNumber = Random.Range(0f, totalWeight);
		var accumulatedWeight = 0f;
		foreach (var broadBeam in beamsList) {
			accumulatedWeight += broadBeam.weight;
			if (randomNumber < accumulatedWeight) {
				beamDescription = broadBeam;
				break;
			}
		}


		SetupBeam (beamDescription.config);
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so the index stays within allSeats.
	/// </summary>
	public Seat PickRandomSeat() {
		var seatIndex = Random.Range (0, Game.game.allSeats.Count);
		return Game.game.allSeats [seatIndex];
	}

	/// <summary>
	/// Returns the signed angle in the XY plane between straight down and the seat, negative when
	/// the seat is to the left: an offset of (1, -1) gives 45 and (-1, -1) gives -45.
	/// </summary>
	float GetAngle(Seat seat) {
		Vector2 watcherPosition = new Vector2(transform.position.x, transform.position.y);
		Vector2 seatPosition = new Vector2(seat.transform.position.x, seat.transform.position.y);
		var diff = seatPosition - watcherPosition;
		var angle = Vector2.Angle(diff, Vector2.down);
		if (diff.x < 0) {
			angle = -angle;
		}
		return angle;
	}
	/// <summary>
	/// Stores the config, derives sweep and blink timing, collapses the beam to zero size, then
	/// picks a start angle and direction and applies the angle as the Z rotation. For example,
	/// warningTime 3 with 3 blinks gives oneBlinkTime 1.
	/// </summary>
	void SetupBeam(WatcherBeamConfigData config) {
		this.config = config;

		angularSpeed = (config.sweepAngle / config.sweepTime) ;
		maxSwingHalfAngle = config.sweepAngle / 2f;

		SetWidth(0);
		SetLength(0);
		SetTargetLength(config.lengthParam);

		sweepCount = 0;
		oneBlinkTime = config.warningTime / config.numberOfBlinks;
		halfBlinkTime = oneBlinkTime / 2f;
		blinkCount = 0;

		if (config.picksRandomTable) {
			var seat = PickRandomSeat ();
			currentAngle = GetAngle (seat);

			// `config` is already assigned, so this aims at the seat and sets the target length to
			// config.lengthParam.
			SetBeamToTable (seat.transform.position, false);
		}
		else {
			currentAngle = config.startAngle;
		}

		// A start near the centre picks a random direction; otherwise the beam sweeps toward the
		// opposite side, so 30 degrees gives direction -1.
		if (Mathf.Abs(currentAngle) < 1f) {
			direction = Random.Range(0f, 1f) > 0.5f ? 1 : -1;
		}
		else {
			direction = currentAngle > 0f ? -1 : 1;
		}

		Vector3 newRotation = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, currentAngle);
		transform.localEulerAngles = newRotation;
	}

	void Empty() {}

	/// <summary>
	/// Runs from the PREPARE_ALERT_BEAM case but switches to WARNING_OPEN at once, so it takes
	/// effect only once. The beam is toggled first so that PickBeam draws from `alertBeams`, and
	/// alertBeamTarget must already be set by StartClosingForAlert.
	/// </summary>
	public void PrepareAlertBeam() {
		ToggleBeamType(alertBeam);
		PickBeam();
		SetBeamToTable(alertBeamTarget, false);
		watcher.StartWatching();
		WarningTrigger("open");
		ResetTimer();
		SwitchState(State.WARNING_OPEN);
	}

	/// <summary>
	/// Rotates toward the point, sets direction away from that side, zeroes width and length, and
	/// sets the target length to config.lengthParam or to the point's distance in beam units; 6
	/// world units over a defaultBeamLength of 4 gives 1.5.
	/// </summary>
	void SetBeamToTable(Vector2 targetPoint, bool shortenToPoint) {
		Vector2 watcherPosition = new Vector2(transform.position.x, transform.position.y);
		Vector2 shortenedDiff = targetPoint - watcherPosition;

		currentAngle = Vector2.Angle(shortenedDiff, Vector2.down);
		if (shortenedDiff.x < 0) {
			currentAngle = -currentAngle;
		}
		Vector3 newRotation = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, currentAngle);
		transform.localEulerAngles = newRotation;
		sweepCount = 0;
		direction = currentAngle > 0f ? -1 : 1;

		SetWidth(0);
		SetLength(0);
		var shortenedParam = shortenedDiff.magnitude / defaultBeamLength;
		var endParam = shortenToPoint ? shortenedParam : config.lengthParam;
		SetTargetLength(endParam);
	}

	/// <summary>
	/// Both the old and the new beam end with beamActive false; only Spreading turns it on. With
	/// showNewBeam false the new beam's root is active but its cone and spotlight stay hidden.
	/// </summary>
	void ToggleBeamType (WatcherBeamConeAndSpotlight coneAndSpotlight, bool showNewBeam = true)
    {
		var lastBeam = currentBeam;
		lastBeam.cone.beamActive = false;
        lastBeam.cone.gameObject.SetActive(false);
        lastBeam.spotlight.gameObject.SetActive (false);
		lastBeam.gameObject.SetActive (false);

		currentBeam = coneAndSpotlight;
		currentBeam.gameObject.SetActive (true);
		currentBeam.cone.gameObject.SetActive (showNewBeam);
		currentBeam.spotlight.gameObject.SetActive (showNewBeam);
		currentBeam.cone.beamActive = false;
	}

	/// <summary>
	/// Width is the X scale; the spotlight is given the cone's whole scale vector, so it also takes
	/// the cone's Y.
	/// </summary>
	void SetWidth(float param){
		currentWidth = param;
		Vector3 newScale = currentBeam.cone.transform.localScale;
		newScale.x = param;
		currentBeam.cone.transform.localScale = newScale;
		currentBeam.spotlight.localScale = newScale;
	}
	void SetTargetLength(float param){
		targetLength = param;
	}
	/// <summary>
	/// Length 1 restores the cone's original offset; for example 0.5 halves the cone's Y scale and
	/// moves the spotlight halfway along initialLengthVector.
	/// </summary>
	void SetLength(float param){
		
		currentLength = param;
		Vector3 newScale = currentBeam.cone.transform.localScale;
		newScale.y = param;
		currentBeam.cone.transform.localScale = newScale;
		Vector3 newLengthVector =  initialLengthVector * param;
		currentBeam.spotlight.localPosition = newLengthVector;
	}

	void Update(){
		updater.Invoke ();
	}

	/// <summary>
	/// The timer advances before dispatch, so each state handler sees this frame's elapsed time.
	/// </summary>
	void GamePlayUpdater() {
		IncreaseTimer ();
		switch (state) {
		case State.IDLE:
			Idle ();
			break;
		case State.WARNING_OPEN:
			WarningOpen ();
			break;
		case State.WARNING:
			Warning ();
			break;
		case State.WARNING_CLOSE:
			WarningClose ();
			break;
		case State.WAITING_TURN_FORWARD:
			WaitingTurnForward ();
			break;
		case State.SPREADING:
			Spreading ();
			break;
		case State.SPREAD_TO_SWEEP_DELAY:
			SpreadToSweepDelay ();
			break;
		case State.SWEEPING:
			Sweeping ();
			break;
		case State.DELAY_BETWEEN_SWEEPS:
			DelayBetweenSweeps ();
			break;
		case State.DELAY_BEFORE_CLOSE:
			DelayBeforeClose ();
			break;
		case State.CLOSING:
			Closing ();
			break;
		case State.WAITING_TURN_TO_IDLE:
			WaitingTurnToIdle();
			break;
		case State.CLOSING_FOR_ALERT:
			ClosingForAlert ();
			break;
		case State.PREPARE_ALERT_BEAM:
			PrepareAlertBeam ();
			break;
		case State.DISTRACTED:
			WaitingToEndDistraction ();
			break;
		case State.WAITING_PRINCIPAL_HIDE:
			WaitingWatcherHide ();
			break;
		case State.PRINCIPAL_LEFT_FOREVER:
			Empty ();
			break;
		}
	}
	/// <summary>
	/// Only the two closing states progress after the level ends; in every other state the beam
	/// stays frozen.
	/// </summary>
	void EndAnimationUpdater() {
		IncreaseTimer();
		switch (state) {
		case State.CLOSING:
			ClosingAfterEnd ();
			break;
		case State.CLOSING_FOR_ALERT:
			ClosingForAlertAfterEnd ();
			break;
		}
	}

	void IncreaseTimer() {
		timer += Time.deltaTime;
	}
	void ResetTimer() {
		timer = 0;
	}
	/// <summary>
	/// Sets the state and plays its entry effects, but does not reset the timer, which callers do
	/// themselves. Switching to the same state again replays the sound and the animator reset.
	/// </summary>
	void SwitchState(State newState){
		DevDebug.Log("Beam.SwitchState( " + newState.ToString() + " )");
		state = newState;

		if ((newState == State.CLOSING || newState == State.CLOSING_FOR_ALERT)) {
			WarningTrigger ("reset");
			soundManager.PlaySound (CustomSoundMapping.Map.WatcherBeamRetract);
		}

		if ((newState == State.WARNING_OPEN)) {
			soundManager.PlaySound (CustomSoundMapping.Map.WatcherSignal);
		}

		// Listeners learn which beam type is spreading through separate signals.
		if ((newState == State.SPREADING)) {
			soundManager.PlaySound (CustomSoundMapping.Map.WatcherBeamSpread);
			if (currentBeam == normalBeam) {
				watcherSpreadingNormalBeam.Dispatch ();
			} else {
				watcherSpreadingAlertBeam.Dispatch ();
			}
		}
	}
	/// <summary>
	/// The principal has no warning animator, so triggers are ignored for it.
	/// </summary>
	void WarningTrigger(string triggerName) {
		if (warningAnimator != null) {
			warningAnimator.SetTrigger (triggerName);
		}
	}
	/// <summary>
	/// Both kinds of watcher compare the timer with a threshold counted from the last ResetTimer.
	/// The principal's appearance is counted when it starts, not when it finishes.
	/// </summary>
	void Idle() {
		bool start = false;
		// If Tom is dancing then don't make watchers angry
		if (tomDanceActivated)
		{
			return;
		}


		if (!isPrincipal) {
			if (beamAppearTime > 0.01f && timer > beamAppearTime) {
				start = true;
			}
		} else {
			if (nextPrincipalAppearanceTime >= 0 && timer > nextPrincipalAppearanceTime) {
				start = true;
				principalAppearanceCount++;
			}
		}

		if(start) {
			WarningTrigger ("open");
			if (isPrincipal) {
				soundManager.PlaySound (CustomSoundMapping.Map.NermalSignal);
				Game.game.room.OpenDoor ();
				watcher.StartWarning ();
			}
			SwitchState (State.WARNING_OPEN);
		}
	}
   
    void OnCaught()
    {
        if(isPrincipal)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.NermalCatch);
        }
    }

	/// <summary>
	/// Waits for the warning bubble to reach Mark Appearing, or, for the principal, for the
	/// watcher's own animator to reach Tail Idle, and then starts blink timing from zero.
	/// </summary>
	void WarningOpen() {
		bool isTransitionFinished = false;
		if (!isPrincipal) {
			if (warningAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == warningMarkApearingHash) {
				isTransitionFinished = true;
			}
		}
		else {
			if (watcher.animator.GetCurrentAnimatorStateInfo(0).shortNameHash == nermalTailIdleHash) {
				isTransitionFinished = true;
			}
		}

		if(isTransitionFinished)
        {
			ResetTimer();
			SwitchState (State.WARNING);
		}
	}
	/// <summary>
	/// The normal watcher's blinks follow the warning animator. Disappear is triggered early by the
	/// clip's length, so oneBlinkTime 1.0 with a 0.25 s clip triggers at 0.75 s, and the trigger is
	/// set every frame until Mark Shown is left. The principal simply waits warningTime.
	/// </summary>
	void Warning() {
		if (!isPrincipal) {
			AnimatorStateInfo stateInfo = warningAnimator.GetCurrentAnimatorStateInfo(0);
			if (stateInfo.shortNameHash == warningMarkShownHash) {
				warningDecideHandled = false;
				if (timer >= oneBlinkTime - warningMarkDissapearDuration) {
					WarningTrigger ("disappear");
				}
			} else if (stateInfo.shortNameHash == warningMarkDecideHash && !warningDecideHandled) {
				// The Decide state can last several frames, so each visit there counts as
				// one blink.
				warningDecideHandled = true;
				blinkCount++;
				// The last blink closes the bubble; earlier ones restart the signal sound, show
				// the mark again and restart blink timing.
				if (blinkCount >= config.numberOfBlinks) {
					WarningTrigger ("close");
					SwitchState (State.WARNING_CLOSE);
				} else {
					soundManager.StopSound (CustomSoundMapping.Map.WatcherSignal);
					soundManager.PlaySound (CustomSoundMapping.Map.WatcherSignal);
					watcherWarningShown.Dispatch ();
					WarningTrigger ("appear");
					ResetTimer ();
				}
			}
		}
		else
        {
			if (timer >= config.warningTime) {
				watcher.EndWarning ();
				soundManager.PlaySound (CustomSoundMapping.Map.NermalEnter);
				SwitchState (State.WARNING_CLOSE);
			}
		}
	}
	/// <summary>
	/// The normal watcher waits for the bubble to hide and then turns toward the room; the
	/// principal goes straight to SPREADING once its animator shows Watching.
	/// </summary>
	void WarningClose() {		
		if (!isPrincipal) {
			if (warningAnimator.GetCurrentAnimatorStateInfo (0).shortNameHash == warningHiddenHash) {
				watcher.StartWatching ();
				SwitchState (State.WAITING_TURN_FORWARD);
			}
		} else {
			if (watcher.animator.GetCurrentAnimatorStateInfo (0).shortNameHash == hashWatching) {
				ResetTimer ();
				SwitchState (State.SPREADING);
			}
		}
	}
	/// <summary>
	/// Moves on during any frame in which the watcher's animator is not in IdleToWatching.
	/// </summary>
	void WaitingTurnForward() {
		if (watcher.animator.GetCurrentAnimatorStateInfo (0).shortNameHash != hashIdleToWatching) {
			ResetTimer ();
			SwitchState (State.SPREADING);
		}
	}
	/// <summary>
	/// Shows and activates the beam every frame, then grows width and length linearly; spreadTime
	/// 0.5 at timer 0.25 gives half of each. At the end both snap to full size, and zero sweeps
	/// skips straight to the delay before close.
	/// </summary>
	void Spreading(){
		currentBeam.cone.gameObject.SetActive (true);
		currentBeam.spotlight.gameObject.SetActive (true);
		currentBeam.cone.beamActive = true;
		if (timer >= config.spreadTime) {
			ResetTimer();
			SetWidth(config.widthParam);
			SetLength(targetLength);
			if (config.numberOfSweeps == 0) {
				SwitchState(State.DELAY_BEFORE_CLOSE);
			} else {
				SwitchState(State.SPREAD_TO_SWEEP_DELAY);
			}
		} else {
			var spreadProgress = timer / config.spreadTime;
			SetWidth(config.widthParam * spreadProgress);
			SetLength(targetLength * spreadProgress);
		}
	}
	void SpreadToSweepDelay() {
		if (timer > config.spreadToSweepDelay) {
			ResetTimer();
			SwitchState(State.SWEEPING);
		}
	}
	/// <summary>
	/// Moves the angle by angularSpeed × deltaTime. With sweepAngle 60 the edge is 30, so 28
	/// degrees moving at 30 deg/s over 0.1 s reaches 31, is clamped to 30, and reverses direction.
	/// </summary>
	void Sweeping() {
		currentAngle += direction * angularSpeed * Time.deltaTime;
		if (Mathf.Abs(currentAngle) >= maxSwingHalfAngle && currentAngle * direction > 0f) {
			// Clamps onto the edge the beam is moving toward, so an overshoot within one frame does
			// not accumulate across passes; a beam aimed past an edge sweeps in toward the centre.
			currentAngle = direction * maxSwingHalfAngle;
			direction = -direction;
			sweepCount++;
			ResetTimer();
			// The alert beam always stops after one pass; the normal beam stops when the count
			// equals numberOfSweeps.
			if (sweepCount == config.numberOfSweeps || (currentBeam == alertBeam && sweepCount == 1)) {
				SwitchState(State.DELAY_BEFORE_CLOSE);
			} else {
				SwitchState(State.DELAY_BETWEEN_SWEEPS);
			}
		}
		Vector3 newRotation = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, currentAngle);
		transform.localEulerAngles = newRotation;
	}
	/// <summary>
	/// The timer was reset at the edge in Sweeping, so the delay counts from the moment the
	/// direction flipped.
	/// </summary>
	void DelayBetweenSweeps() {
		if (timer > config.delayBetweenSweeps) {
			SwitchState(State.SWEEPING);
		}
	}
	/// <summary>
	/// Leaving the alert beam clears lastTargetedPatron, so that patron can trigger an alert again.
	/// </summary>
	void DelayBeforeClose() {
		if (timer > config.beamCloseDelay) {
			ResetTimer();
			if (currentBeam == alertBeam) {
				lastTargetedPatron = null;
			}
			SwitchState(State.CLOSING);
		}
	}
	/// <summary>
	/// Width falls linearly from widthParam to 0 over closeTime while the length stays unchanged;
	/// ShutOff then finishes the cycle.
	/// </summary>
	void Closing() {
		if (timer > config.closeTime) {
			ShutOffBeamAbruptlyAndEndWatchingIfActive();
		}
		else {
			SetWidth(config.widthParam * (1 - timer/config.closeTime));
		}
	}

	/// <summary>
	/// Collapses the beam at once, stops watching and returns to the hidden normal beam. A normal
	/// watcher hit by Tom's run while the ODIE distraction is active keeps its current state, so
	/// the distraction flow carries on; otherwise it turns back to idle. The principal waits to
	/// hide.
	/// </summary>
	void ShutOffBeamAbruptlyAndEndWatchingIfActive(bool tomRunStarting = false){
		DevDebug.Log( "Shutting off beam abruptly" );
		ResetTimer();
		SetWidth(0);
		currentBeam.cone.beamActive = false;
		if (currentBeam == alertBeam) {
			lastTargetedPatron = null;
		}
		WarningTrigger ("reset");
		if(watcher.isWatching())
        {
			watcher.StopWatching();
		}
		if (currentBeam == alertBeam) {
			ToggleBeamType(normalBeam, false);
		}

		if (!isPrincipal) {
			if (tomRunStarting && odieDistractingJon)
            {
				DevDebug.Log("ShutoffBeam: Jon's reaction skipped, does NOT turn to Idle");
			} else {
				DevDebug.Log( "ShutoffBeam: turning to Idle" );
				soundManager.PlaySound (CustomSoundMapping.Map.NermalLeave);
				SwitchState (State.WAITING_TURN_TO_IDLE);
			}
		} else {
			SwitchState(State.WAITING_PRINCIPAL_HIDE);
		}
	}

	/// <summary>
	/// Records the patron's position first, so PrepareAlertBeam aims there whichever branch runs.
	/// From SPREADING the timer is preset so closing starts part-way: currentWidth 0.4 and
	/// closeTime 1 give timer 0.6, leaving 0.4 s. Steady beam states close from the start, closing
	/// states keep their progress, and any other state prepares the alert beam at once.
	/// </summary>
	void StartClosingForAlert(Patron patron) {
		DevDebug.Log( "StartClosingForAlert - BEAM: " + state.ToString() );
		alertBeamTarget = new Vector2(patron.transform.position.x, patron.transform.position.y);
		if (state == State.SPREADING) {
			timer = (1f - currentWidth) * config.closeTime;
			SwitchState(State.CLOSING_FOR_ALERT);
		}
		else if (state == State.SPREAD_TO_SWEEP_DELAY ||
		         state == State.SWEEPING ||
		         state == State.DELAY_BETWEEN_SWEEPS ||
		         state == State.DELAY_BEFORE_CLOSE) {
			ResetTimer();
			SwitchState(State.CLOSING_FOR_ALERT);
		}
		else if (state == State.CLOSING || state == State.CLOSING_FOR_ALERT) {
			SwitchState(State.CLOSING_FOR_ALERT);
		}
		else {
			SwitchState(State.PREPARE_ALERT_BEAM);
		}
	}
	/// <summary>
	/// Shrinks like Closing, but then prepares the alert beam instead of shutting off.
	/// </summary>
	void ClosingForAlert() {
		if (timer > config.closeTime) {
			SwitchState(State.PREPARE_ALERT_BEAM);
		}
		else {
			SetWidth(config.widthParam * (1 - timer/config.closeTime));
		}
	}

	/// <summary>
	/// PickBeam rolls a new beam and appear time before idling, and the timer reset makes that time
	/// count from now.
	/// </summary>
	void WaitingTurnToIdle() {
		if (watcher.animator.GetCurrentAnimatorStateInfo (0).shortNameHash != hashWatchingToIdle) {
			PickBeam ();
			ResetTimer();
			SwitchState(State.IDLE);
		}
	}

	/// <summary>
	/// Once the principal's animator reaches Hidden, the door closes and the next interval is
	/// rolled. With principalMaxAppearances 2, the second appearance leaves the count at 2 and the
	/// principal stays gone, after which nothing more runs.
	/// </summary>
	void WaitingWatcherHide() {
		if (watcher.animator.GetCurrentAnimatorStateInfo (0).shortNameHash == nermalHiddenHash) {

			Game.game.room.CloseDoor ();
			nextPrincipalAppearanceTime = Game.game.level.principalAppearInterval.GetRandom();
			// The principal keeps returning while the appearance count is below
			// principalMaxAppearances; after that it stays gone.
			if (principalAppearanceCount < Game.game.level.principalMaxAppearances) {
				PickBeam ();
				ResetTimer ();
				SwitchState (State.IDLE);
			} else {
				SwitchState(State.PRINCIPAL_LEFT_FOREVER);
			}
		}
	}
	void Distract() {
		watcher.Distract ();
		SwitchState (State.DISTRACTED);
	}

	/// <summary>
	/// Sets the flag that WaitingToEndDistraction checks; the state itself changes only once the
	/// animator is back in an Idle-tagged state.
	/// </summary>
	void EndDistraction() {
		DevDebug.Log( "distractionEndTriggered: ON" );
		distractionEndTriggered = true;
		watcher.EndDistraction ();
	}

	/// <summary>
	/// After the end flag, waits for an Idle-tagged animator state, then chooses in order: a
	/// pending dance, an alert beam if the hero is feeding an angry patron, and otherwise idle.
	/// </summary>
	void WaitingToEndDistraction () {
		if (distractionEndTriggered) {
			DevDebug.Log(transform.parent + ": distractionEndTriggered catched, waiting for Idle");
			if (watcher.animator.GetCurrentAnimatorStateInfo(0).tagHash == hashIdle) {
				DevDebug.Log(transform.parent + ": distractionEndTriggered OFF");
				distractionEndTriggered = false;
				odieDistractingJon = false;
				ResetTimer ();
				DevDebug.Log( "dancePending: " + dancePending );
				if ( dancePending ) {
					dancePending = false;
					StartDancing();
				}
				else if (feedingAtAngryPatron()) {
					lastTargetedPatron = null;
					SwitchState (State.PREPARE_ALERT_BEAM);
				}
				else {
					SwitchState (State.IDLE);
				}
			}
		}
	}

	void StartDancing () {
		DevDebug.Log( transform.parent.name + ": Start dancing" );
		SwitchState (State.DANCING);
		watcher.StartDancing ();
	}

	void ResetBeamToStartPosition() {
		PickBeam();
	}

    /// <summary>
    /// Init must come first, since PickBeam reads `currentBeam` and `isPrincipal`.
    /// </summary>
    void OnLevelInitialized(LevelData levelData) {
		Init ();
		PickBeam();
		ResetTimer();
		SwitchState(State.IDLE);
		currentBeam.cone.beamActive = false;
	}

	/// <summary>
	/// Removing GamePlayUpdater before adding it keeps a repeated start from running the state
	/// machine twice per frame.
	/// </summary>
	void OnGameplayStarted() {
		transform.position = originalPosition;
		updater -= Empty;
		updater -= GamePlayUpdater;
		updater += GamePlayUpdater;
	}

	void SwitchToEndAnimationUpdater(){
		updater -= GamePlayUpdater;
		updater -= EndAnimationUpdater;
		updater += EndAnimationUpdater;
	}

	void OnLevelWon(bool megawin) {
		ResetTimer();
		SwitchToEndAnimationUpdater();
		CloseBeamForLevelEnd();
		WarningTrigger("reset");
		if (!isPrincipal) {
			watcher.StartWinAnimation ();
		}
	}

	void OnLevelFailed(Game.LevelEndCause cause) {
		ResetTimer();
		SwitchToEndAnimationUpdater();
		CloseBeamForLevelEnd();
		WarningTrigger("reset");
		// A time-out failure skips the watcher's fail animation.
		if (!isPrincipal && cause != Game.LevelEndCause.FAIL_TIME_OUT) {
			watcher.StartFailAnimation ();
		}
	}

	/// <summary>
	/// Beam-showing, dancing and distracted states switch to CLOSING so EndAnimationUpdater shrinks
	/// the beam. Alert-preparation states are left as they are, and every other state goes to IDLE.
	/// </summary>
	void CloseBeamForLevelEnd() {
		WarningTrigger ("reset");
		currentBeam.cone.beamActive = false;
		if (currentBeam == alertBeam) {
			lastTargetedPatron = null;
		}
		if (state == State.SPREAD_TO_SWEEP_DELAY ||
			state == State.SPREADING ||
			state == State.SWEEPING ||
			state == State.DELAY_BETWEEN_SWEEPS ||
			state == State.DELAY_BEFORE_CLOSE ||
			state == State.DANCING ||
			state == State.DISTRACTED) {
			SwitchState (State.CLOSING);
		} else if (state != State.PREPARE_ALERT_BEAM && state != State.CLOSING_FOR_ALERT) {
			SwitchState (State.IDLE);
		}
	}

	/// <summary>
	/// Like Closing, but it ends in IDLE instead of the shut-off path, since the updater stops
	/// doing anything there.
	/// </summary>
	void ClosingAfterEnd() {
		Debug.Log( "CLOSING AFTER END" );
		if (timer > config.closeTime) {
			ResetTimer ();
			SetWidth (0f);
			if (currentBeam == alertBeam) {
				ToggleBeamType (normalBeam, false);
			}
			SwitchState (State.IDLE);
		} else {
			Debug.Log( "param: "  + config.widthParam * (1 - timer / config.closeTime));
			SetWidth (config.widthParam * (1 - timer / config.closeTime));
		}
	}

	void ClosingForAlertAfterEnd() {
		Debug.Log( "CLOSING FOR ALERT AFTER END" );
		if (timer > config.closeTime) {
			ResetTimer ();
			SwitchState (State.IDLE);
			// Width is zeroed after the state switch, then the normal beam becomes the current
			// beam again.
			SetWidth (0f);
			if (currentBeam == alertBeam) {
				ToggleBeamType (normalBeam, false);
			}
		} else {
			Debug.Log( "param: "  + config.widthParam * (1 - timer / config.closeTime));
			SetWidth (config.widthParam * (1 - timer / config.closeTime));
		}
	}

	/// <summary>
	/// True when the hero is feeding a patron whose mood is ANGRY.
	/// </summary>
	bool feedingAtAngryPatron () {
		return Game.game.hero.isFeeding() && Game.game.hero.data.patron.data.mood == PatronConfigData.Mood.ANGRY;
	}

	void OnReviveStart(ModalPopupRevive.ReasonForRevive reason, float reviveTime, bool showCacheButtonRevive)
	{}
	/// <summary>
	/// Restores the gameplay updater, rolls a fresh beam and idles from a zero timer, and clears
	/// the alert target and warning bubble.
	/// </summary>
	void OnReviveSuccess(int additionalTimeRevive) {
		updater -= EndAnimationUpdater;
		updater -= GamePlayUpdater;
		updater += GamePlayUpdater;

		ResetBeamToStartPosition ();
		ResetTimer();
		SwitchState(State.IDLE);
		watcher.ResetWatcher ();
		currentBeam.cone.beamActive = true;
		lastTargetedPatron = null;
		WarningTrigger("reset");
	}
	/// <summary>
	/// Leaves only Empty in the delegate, so the beam stays frozen.
	/// </summary>
	void OnReviveFail() {
		updater -= EndAnimationUpdater;
		updater -= Empty;
		updater += Empty;
	}
	/// <summary>
	/// Ignored for the principal, during Tom's run or dance, while the ODIE distraction is active,
	/// and for the patron already targeted.
	/// </summary>
	void OnAlertWatcher(Patron patron) {
		DevDebug.Log("<color=red>Patron( " + patron.name + ").OnAlertWatcher - StartClosingForAlert</red>");

		var stopCalming = isPrincipal || tomDanceActivated || odieDistractingJon;
		if (!stopCalming && patron != lastTargetedPatron) {
			StartClosingForAlert(patron);
			lastTargetedPatron = patron;
		}
	}

	/// <summary>
	/// dancePending is recorded before the shut-off, because that call moves the state away from
	/// DANCING.
	/// </summary>
	void OnPowerUpStarted(Powerup power) {
		if (power.powerType == PowerupConfigData.Type.ODIE) {
			DevDebug.Log( transform.parent.name + ": ODDIE STARTED" );
			if (!isPrincipal) {
				if(state == State.DANCING) {
					DevDebug.Log("dancePending: ON");
					dancePending = true;
				}
				ShutOffBeamAbruptlyAndEndWatchingIfActive();
				DevDebug.Log( "odieDistractingJon: TRUE" );
				odieDistractingJon = true;
				distractionEndTriggered = false;
			}
		}
	}
	void OnOdieArrived() {
		DevDebug.Log( transform.parent.name + ": ODDIE ARRIVED" );
		if (!isPrincipal) {
			Distract ();
		}
	}
	void OnPowerUpFinished(Powerup power) {
		if (power.powerType == PowerupConfigData.Type.ODIE) {
			if (!isPrincipal) {
				DevDebug.Log( transform.parent.name + ": ODDIE FINISHED" );
				EndDistraction ();
			}
		}
	}
	/// <summary>
	/// The flag set here blocks Idle from starting a warning and blocks alerts until the dance
	/// ends.
	/// </summary>
	void OnTomRunStarted() {
		DevDebug.Log( transform.parent.name + ": TOM RUN STARTED" );
		tomDanceActivated = true;
		if (!isPrincipal) {
			ShutOffBeamAbruptlyAndEndWatchingIfActive (true);
		}
		else {
			ShutOffBeamAbruptlyAndEndWatchingIfActive ();
		}
	}
	void OnTomDanceStarted() {
		DevDebug.Log( transform.parent.name + ": TOM DANCE STARTED" );
		if (!isPrincipal) {
			if (odieDistractingJon) {
				DevDebug.Log( "dancePending: ON" );
				dancePending = true;
			}
			else {
				StartDancing ();
			}
		}
	}
	/// <summary>
	/// While the ODIE distraction continues, the watcher stays in it, and the pending dance is
	/// dropped so it will not start afterwards.
	/// </summary>
	void OnTomDanceEnded() {
		DevDebug.Log( transform.parent.name + ": TOM DANCE ENDED" );
		tomDanceActivated = false;
		if (!isPrincipal) {
			dancePending = false;
			if(!odieDistractingJon)
            {
				watcher.EndDancing();
				SwitchState (State.IDLE);
			}
		}
	}

}
