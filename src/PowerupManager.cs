/*
 * Runs the in-level powerups: builds the pickup instances, spawns them on free seats at random
 * intervals, and times the active power and the separate Tom dance. Start calls SetupPowers, which
 * creates one hidden instance per unlocked power type, works out each duration and fills the
 * cumulative weight list. Update then counts down three things independently: the active power,
 * the time until the next spawn attempt, and how long a pickup stays on screen. Signals drive the
 * transitions. Level end, revive and end-screen signals set pausedForScreen, which freezes every
 * countdown, and the power-start and power-finish handlers swap the music layer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TabTale;
using TabTale.Services;

public class PowerupManager : GameView
{
    [Inject]
    public GeneralParameterConfigModel generalParameterConfig { get; set; }

    [Inject]
    public LevelConfigModel levelConfigModel { get; set; }

    [Inject]
    public PowerupConfigModel powersConfigModel { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public GameplayStarted gameplayStarted { get; set; }

    [Inject]
    public LevelRestart levelRestart { get; set; }

    [Inject]
    public LevelInitialized levelInitialized { get; set; }

    [Inject]
    public LevelRetry levelRetry { get; set; }

    [Inject]
    public LevelWon levelWon { get; set; }

    [Inject]
    public LevelFailed levelFailed { get; set; }

    [Inject]
    public ReviveStart reviveStart { get; set; }

    [Inject]
    public ReviveSuccess reviveSuccess { get; set; }

    [Inject]
    public ReviveFailed reviveFailed { get; set; }

    [Inject]
    public ShowEndScreen showEndScreen { get; set; }

    [Inject]
    public EndScreenAnimationInFinished endScreenAnimationInFinished { get; set; }

    [Inject]
    public PowerUpStarted powerUpStarted { get; set; }

    [Inject]
    public PowerUpBlink powerupBlink { get; set; }

    [Inject]
    public PowerUpFinished powerUpFinished { get; set; }

    [Inject]
    public PowerUpTimerUpdated powerUpTimerUpdated { get; set; }

    [Inject]
    public TomPowerupPicked tomPowerupPicked { get; set; }

    [Inject]
    public TomRunStarted tomRunStarted { get; set; }

    [Inject]
    public TomDanceStarted tomDanceStarted { get; set; }

    [Inject]
    public TomDanceEnded tomDanceEnded { get; set; }

    [Inject]
    public TomDanceUpdate tomDanceUpdate { get; set; }

    [Inject]
    public TutorialInvisibilityPowerupSpawned tutorialInvisibilityPowerupSpawned { get; set; }

    [Inject]
    public TutorialOdiePowerupSpawned tutorialOdiePowerupSpawned { get; set; }

    [Inject]
    public SetupTutorialInLevel setupTutorialInLevel { get; set; }
    
    [Inject]
    public OutfitService outfitService { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public OutroIn outroIn { get; set; }

    /// <summary>
    /// Template for the Tom power; SetupPowers creates a single instance from it, and that
    /// instance's duration sets the length of the disco dance.
    /// </summary>
    public Powerup powerTomPrefab;

    public List <Powerup> powerPrefabs = new List <Powerup> ();

    /// <summary>
    /// Hidden, inactive instances in the order they were added; the same index is used in weights,
    /// and each spawn reuses one of these objects.
    /// </summary>
    [HideInInspector]
    public List <Powerup> powers = new List <Powerup> ();


    [HideInInspector]
    public Powerup powerTom ; 

    [HideInInspector] public Powerup activePower;

    public Transform discoFX;

    public Transform pickupSplashFX;

    /// <summary>
    /// The spawn code uses pickupSplashPS; this field is not read anywhere in this class.
    /// </summary>
    ParticleEmitter pickupSplashEmit;
    ParticleSystem pickupSplashPS;

    /// <summary>
    /// True between OnTomRunStart and OnTomDanceEnd; while it is set, further Tom pickups do not
    /// restart the dance.
    /// </summary>
    bool tomIsDancing = false;

    /// <summary>
    /// Seconds of dance left; Update counts it down and uses it to work out the dance progress.
    /// </summary>
    float danceDuration = 0;

    /// <summary>
    /// The pickup currently standing on a seat, or null. Only one pickup is ever on screen at a
    /// time.
    /// </summary>
    Powerup powerOnScreen;

    /// <summary>
    /// Seconds a spawned pickup stays on its seat; it starts blinking once its remaining time drops
    /// below pickupBlinkTime.
    /// </summary>
    float pickupStayTime;
    float pickupBlinkTime;

    /// <summary>
    /// Countdown in seconds to the next spawn attempt, refilled from GetPowerupSponInterval
    /// whenever it runs out.
    /// </summary>
    float powerupSponInterval = 0f;
    float powerupSponChance = 0f;

    /// <summary>
    /// Seconds left on activePower, set from its duration when the power starts.
    /// </summary>
    float currentPowerUpTime;

    /// <summary>
    /// Set as soon as a spawn attempt begins and cleared by killPickupPower; while it is set,
    /// Update runs the stay countdown.
    /// </summary>
    bool hasPowerPickup = false;

    float chance;

    /// <summary>
    /// Remaining stay time of the pickup on screen, reset to pickupStayTime at every spawn and
    /// every level initialization.
    /// </summary>
    float stayCount;

    /// <summary>
    /// Running totals of the power weights, one entry per element of powers. For example, weights
    /// 5, 3 and 2 are stored as 5, 8 and 10.
    /// </summary>
    List <float> weights = new List <float>(); 

    bool isBlinking = false;

    /// <summary>
    /// While true, Update returns at once, so power, spawn, dance and stay timers all freeze.
    /// </summary>
    bool pausedForScreen = false;

    bool isIntroduceInvisibilityPowerupLevel = false;
    bool isIntroduceOdiePowerupLevel = false;

    /// <summary>
    /// Set the first time the tutorial power spawns, so the forced seat and index apply only to
    /// that first spawn.
    /// </summary>
    bool tutPowerupSpawned = false;

    /// <summary>
    /// Scratch list rebuilt on each spawn attempt.
    /// </summary>
    List <Seat> freeSeats;

    public List <ParticleSystem> discoLights = new List<ParticleSystem> ();

    /// <summary>
    /// Disco position captured in OnLevelInitialized and restored by endDisco.
    /// </summary>
    private Vector3 initialDiscoPosition;

    /// <summary>
    /// Subscribes to the level, revive, power and Tom signals; OnDestroy removes the same set.
    /// </summary>
    protected override void Awake ()
    {
        base.Awake ();

        levelWon.AddListener(OnLevelWon);
        levelFailed.AddListener(OnLevelFailed);
        reviveStart.AddListener(OnReviveStart);
        reviveSuccess.AddListener(OnReviveSuccess);
        reviveFailed.AddListener(OnReviveFailed);
        showEndScreen.AddListener(OnShowEndScreen);
        levelInitialized.AddListener(OnLevelInitialized);
     
        powerUpStarted.AddListener (OnPowerStarted);
        powerUpFinished.AddListener (OnPowerFinished);
        tomPowerupPicked.AddListener (OnTomPowerupPicked);
        tomRunStarted.AddListener (OnTomRunStart);
        tomDanceEnded.AddListener (OnTomDanceEnd);
        outroIn.AddListener (OnOutroIn);
        setupTutorialInLevel.AddListener(OnSetupTutorialInLevel);
    }

	/// <summary>
	/// Tutorial flags must already be set by OnSetupTutorialInLevel before this runs, because
	/// SetupPowers reads them only once, here.
	/// </summary>
	protected override void Start ()
	{
        base.Start();

        freeSeats = new List <Seat> ();
		pickupSplashPS = pickupSplashFX.GetComponent<ParticleSystem> ();

        SetupPowers ();
    }

    /// <summary>
    /// Besides removing the listeners, this cancels the repeating Blinking call so it does not keep
    /// firing on a destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        levelWon.RemoveListener(OnLevelWon);
        levelFailed.RemoveListener(OnLevelFailed);
        reviveStart.RemoveListener(OnReviveStart);
        reviveSuccess.RemoveListener(OnReviveSuccess);
        reviveFailed.RemoveListener(OnReviveFailed);
        showEndScreen.RemoveListener(OnShowEndScreen);
        levelInitialized.RemoveListener(OnLevelInitialized);

        powerUpStarted.RemoveListener(OnPowerStarted);
        powerUpFinished.RemoveListener(OnPowerFinished);
        tomPowerupPicked.RemoveListener (OnTomPowerupPicked);
        tomRunStarted.RemoveListener(OnTomRunStart);
        tomDanceEnded.RemoveListener(OnTomDanceEnd);
        outroIn.RemoveListener(OnOutroIn);
        setupTutorialInLevel.RemoveListener(OnSetupTutorialInLevel);

        CancelInvoke("Blinking");
    }

    /// <summary>
    /// Builds the power instances and timings for the current level. The invisibility tutorial
    /// level gets a single invisibility power, a near-permanent pickup and a fixed 3 second spawn
    /// interval. Every other level gets one instance per unlocked power type, with its duration
    /// summed from config, upgrade and outfit bonuses.
    /// </summary>
    void SetupPowers()
    {
        powerTom = Instantiate(powerTomPrefab, new Vector3(0,0,0),Quaternion.identity);
        PowerupConfigData powerTomData = powersConfigModel.GetConfig (PowerupConfigData.Type.TOM.ToString());
        // Event mode keeps this 5 second default. Other modes index the per-level durations by the
        // level id minus one, so level "1" reads element 0.
        powerTom.duration = 5f;
        if (Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE)
        {
            powerTom.duration = powerTomData.durations[int.Parse(Game.game.level.id)-1];
        }
        
        powerTom.gameObject.SetActive (false);

        int outfitPoweruptime = 0;
        // Rolled before the branch so normal levels start with a random interval; the tutorial
        // branch then replaces it with 3 seconds.
        powerupSponInterval = GetPowerupSponInterval();
         if (isIntroduceInvisibilityPowerupLevel)
        {
            // A stay time of 10000 with a blink threshold of 100 keeps the tutorial pickup on
            // screen for 9900 seconds before it starts to blink.
            pickupStayTime = 10000;
            pickupBlinkTime = 100;
            powerupSponInterval = 3f;
            powerupSponChance = 100f;
            stayCount = pickupStayTime;

	        foreach (Powerup powerPrefab in powerPrefabs) 
	        {
                if(powerPrefab.powerType == PowerupConfigData.Type.INVISIBILITY)
                {
                    var power = Instantiate(powerPrefab, new Vector3(0,0,0),Quaternion.identity);
                    power.gameObject.SetActive (false);
                    if(Game.game.activeOutfit != null)
			        {
                        outfitPoweruptime = outfitService.GetModedPowerDuration(PowerupConfigData.Type.INVISIBILITY);
                    }
                    // The tutorial uses a fixed 12 second base here instead of the configured
                    // duration, plus any outfit bonus.
                    power.duration = 12 + outfitPoweruptime;
                    powers.Add (power);
                }
            }
            CreateWeightSubset();
        }
        else
        {
            pickupStayTime = generalParameterConfig.GetFloat("pickupStayTime", 0);
            pickupBlinkTime = generalParameterConfig.GetFloat("pickupBlinkTime", 0);
            powerupSponChance = Game.game.levelData.config.powerupChance;
            stayCount = pickupStayTime;

            foreach (Powerup powerPrefab in powerPrefabs) 
            {
                // Turns the enum name into the item key, for example INVISIBILITY becomes
                // "invisibility" and then "Invisibility"; the same key is used for the unlock
                // check and the item group config.
                string _powerType = UppercaseFirst(powerPrefab.powerType.ToString().ToLower());
                DevDebug.Log("<color=aqua>" + _powerType + " IS UNLOCKED : " + mapStateModel.ItemIsUnlocked(_powerType) +"</color>");
                if (mapStateModel.ItemIsUnlocked(_powerType))
                {
                    ItemGroupConfigData igCfg = itemGroupConfigModel.GetConfig(_powerType);

                    int powerLevel = itemServices.GetLevelOfItem(igCfg);
                    float upgradeBonusDuration = 0f;
                    // Only an upgraded item (level above 0) adds a bonus. If several
                    // "bonusDuration" properties are present, the last one read wins.
                    if(powerLevel>0)
                    {
                        ItemConfigData itemInUsePowers = itemServices.GetInUsePower(igCfg);
                        if(itemInUsePowers!=null)
                        {
                            foreach (GenericPropertyData gpItem in itemInUsePowers.properties)
                            {
                                if (gpItem.id == "bonusDuration")
                                {
                                    upgradeBonusDuration = float.Parse(gpItem.value);
                                }
                            }
                        }
                    }
                    var power = Instantiate(powerPrefab, new Vector3(0,0,0),Quaternion.identity);
                    power.gameObject.SetActive (false);

                    PowerupConfigData powerConfg = powersConfigModel.GetConfig(power.powerType.ToString());
                    outfitPoweruptime = 0;
                    if(Game.game.activeOutfit != null)
			        {
                        outfitPoweruptime = outfitService.GetModedPowerDuration(power.powerType);
                    }
                    float powerDuration = 5f;
                    if (Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE)
                    {
                        powerDuration = powerConfg.durations[int.Parse(Game.game.level.id)-1];
                    }
                    // Total duration is base, upgrade and outfit seconds added together, for
                    // example 8 + 2 + 1 gives 11 seconds.
                    power.duration = powerDuration  + upgradeBonusDuration + outfitPoweruptime;
                    // Event mode uses a flat weight of 5. Other modes read the per-level weight
                    // with the same id minus one index as the duration.
                    power.weight = 5f;
                    if (Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE)
                    {
                        power.weight = powerConfg.weights[int.Parse(Game.game.level.id)-1];
                    }
                    DevDebug.Log("<color=aqua>Power : " + powerConfg.type + " with duration " + power.duration + " sec </color>  weight: " +power.weight);
                    DevDebug.Log("<color=aqua>Power : " + powerConfg.type + " base duration = " + powerDuration + " || power upgraded duration = " + upgradeBonusDuration + " || outfitDuration = " +outfitPoweruptime + " sec </color>  weight: " +power.weight);
                    outfitService.GetModedPowerupChance(power);
                    powers.Add (power);
                }
            }
            CreateWeightSubset();
        }
    }

    /// <summary>
    /// Appends a running sum for each power, in list order, so the spawn roll can pick an index by
    /// range. The list is only ever added to, so calling this again would append a second set of
    /// totals.
    /// </summary>
    void CreateWeightSubset()
    {
        int i = 0;

        foreach (Powerup power in powers) 
        {
            if (i == 0)
            {
                weights.Add (power.weight);
            }
            else
            {
                weights.Add(weights[i-1]+power.weight);
            }
            i++;
        }
    }

    /// <summary>
    /// Reports whether the power that is running, read through the global game instance, is POOKIE.
    /// </summary>
    public bool isPookieActive()
    {

        return Game.game.powerupManager.activePower != null && Game.game.powerupManager.activePower.powerType == PowerupConfigData.Type.POOKIE;

    }

    /// <summary>
    /// On each new level, removes any pickup left from before, records the disco start position,
    /// refills the stay timer and resumes the countdowns.
    /// </summary>
    void OnLevelInitialized (LevelData lvlData)
    {
        if(powerOnScreen)
        {
            killPickupPower ();
        }

        initialDiscoPosition = discoFX.position;
        stayCount = pickupStayTime;
        pausedForScreen = false;
    }

	void OnLevelWon(bool massive)
	{
		pausedForScreen = true;
	}

	void OnLevelFailed(Game.LevelEndCause reasonForLevelEnd)
	{
		pausedForScreen = true;
	}

	void OnReviveStart(ModalPopupRevive.ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
	{
		pausedForScreen = true;	

	}

	void OnReviveSuccess(int additionalTimeRevive)
	{
		pausedForScreen = false;
	}

	void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
	{
		
	}

	void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd)
	{
		pausedForScreen = true;

	}

	void OnEndScreenAnimationInFinished()
	{
	}

    /// <summary>
    /// Cancels the blink first, because Blinking dereferences powerOnScreen, and then breaks the
    /// link between pickup and seat in both directions before clearing it.
    /// </summary>
    void killPickupPower()
    {
        CancelInvoke("Blinking");

        if (powerOnScreen)
        {
            hasPowerPickup = false;
            powerOnScreen.isBlinking = false;
            powerOnScreen.gameObject.SetActive(false);
            powerOnScreen.seat.hasPickup = false;
            powerOnScreen.seat.pickup = null;    
            powerOnScreen.seat = null;
            powerOnScreen = null;
        }
    }

    /// <summary>
    /// A second Tom pickup during the dance is ignored, so the dance timer is not extended or
    /// restarted.
    /// </summary>
    void OnTomPowerupPicked ()
    {
		if (!tomIsDancing)
        {
            tomRunStarted.Dispatch ();
        }
    }

    void OnTomRunStart()
    {
        tomIsDancing = true;
        // The dance length comes from the single Tom instance's duration, set in SetupPowers.
        danceDuration = powerTom.duration;
        startDisco ();
    }

    void OnTomDanceEnd ()
    {
        tomIsDancing = false;
        endDisco ();
    }

    /// <summary>
    /// A TOM start leaves any pickup on screen in place; every other power removes it and replaces
    /// the timer with its own duration.
    /// </summary>
    void OnPowerStarted(Powerup power)
    {
        activePower = power;
        if (activePower.powerType != PowerupConfigData.Type.TOM)
        {
            killPickupPower ();
        }
        currentPowerUpTime = activePower.duration;

        soundManager.PlaySound(CustomSoundMapping.Map.PowerupTaken, SoundLayer.Main, false);


        DevDebug.Log("POWERUP DURATION =  " + currentPowerUpTime);
        switch (power.powerType)
        {
            case PowerupConfigData.Type.INVISIBILITY:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.MusicPowerupGhost, SoundLayer.Music, true);
                break;

            case PowerupConfigData.Type.ODIE:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.MusicPowerupOdie, SoundLayer.Music, true);
                break;

            case PowerupConfigData.Type.LASAGNA:
                soundManager.PlaySound(CustomSoundMapping.Map.PowerupSupercat, SoundLayer.Main, false);
                soundManager.StopSoundLayer(SoundLayer.Music);
                // The lasagna music is started 0.5 seconds later through a coroutine, after the
                // one-shot sound on the main layer has already begun.
                StartCoroutine(PlaySoundWithDelay(CustomSoundMapping.Map.MusicPowerupLasagna, SoundLayer.Music, true, 0.5f));
                break;

            case PowerupConfigData.Type.POOKIE:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.MusicPowerupPookie, SoundLayer.Music, true);
                break;
        }
    }

    IEnumerator PlaySoundWithDelay(List<string> sndList, SoundLayer _layer, bool _loop, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        soundManager.PlaySound(sndList, _layer, _loop);   
    }

    /// <summary>
    /// Clearing activePower stops the Update countdown. The four music-changing types go back to
    /// the game music; other types leave the music as it is.
    /// </summary>
    void OnPowerFinished(Powerup power)
    {
        activePower = null;
        switch (power.powerType)
        {
            case PowerupConfigData.Type.INVISIBILITY:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
                break;

            case PowerupConfigData.Type.ODIE:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
                break;

            case PowerupConfigData.Type.LASAGNA:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
                break;

            case PowerupConfigData.Type.POOKIE:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
                break;
        }
    }

    /// <summary>
    /// Only sets flags; SetupPowers and the spawn code in Update read them later.
    /// </summary>
    void OnSetupTutorialInLevel(LevelConfigData levelData)
    {
        switch (levelData.tutorialType)
        {
            case TutorialLevel.TutorialLevelType.POWERUP_INVISIBILITY:
                isIntroduceInvisibilityPowerupLevel = true;
                break;
            case TutorialLevel.TutorialLevelType.POWERUP_ODIE:
                isIntroduceOdiePowerupLevel = true;
                break;
        }
    }

    /// <summary>
    /// Called every 0.1 seconds through InvokeRepeating; each call flips the body and shadow
    /// renderers and the glitter, so the pickup flashes.
    /// </summary>
    void Blinking ()
    {
        powerOnScreen.bodyR.enabled = !powerOnScreen.bodyR.enabled;
        powerOnScreen.shadowR.enabled = !powerOnScreen.shadowR.enabled;
        powerOnScreen.glitter.gameObject.SetActive(!powerOnScreen.glitter.gameObject.activeInHierarchy);
    }

    void OnOutroIn()
    {
    	startDisco ();
        soundManager.StopSoundLayer(SoundLayer.Main);
        soundManager.PlaySound(CustomSoundMapping.Map.LevelWinSmall, SoundLayer.Main, false);
    }

    /// <summary>
    /// Moves the disco effect to the world origin and plays every light. With an empty list, the
    /// effect is not moved at all.
    /// </summary>
    void startDisco ()
    {
        foreach (ParticleSystem discoLight in discoLights) 
        {
            discoFX.transform.position = new Vector3 (0f, 0f, 0f);
            discoLight.Play ();
        }
    }
    /// <summary>
    /// Stops each light and returns the effect to the position stored in OnLevelInitialized.
    /// </summary>
    void endDisco ()
    {
        foreach (ParticleSystem discoLight in discoLights) 
        {
            discoLight.Stop ();
            discoFX.transform.position = initialDiscoPosition;
        }
    }

	string UppercaseFirst(string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return string.Empty;
		}
		char[] chars = s.ToCharArray();
		chars[0] = char.ToUpper(chars[0]);
		return new string(chars);
	}

    /// <summary>
    /// Draws a float between the level's minimum and maximum interval. A negative result is clamped
    /// to 0; for example, min -2 and max 4 could roll -1, which becomes 0.
    /// </summary>
    float GetPowerupSponInterval()
    {
        float interval = UnityEngine.Random.Range(Game.game.levelData.config.powerupIntervalMin, Game.game.levelData.config.powerupIntervalMax);
        if (interval < 0f)
            interval = 0;
        return interval; 
    }

    /// <summary>
    /// Ends a running Tom dance by zeroing its timer and dispatching the end signal. Of the powers,
    /// only ODIE is finished here; any other active power stays set with its remaining time.
    /// </summary>
    public void ForcePowerupQuitOnReviveStart()
    {
        DevDebug.Log("<color=red>FORCED KILLING POWER</color>");
        if (tomIsDancing)
        {
            danceDuration = 0;
            tomDanceEnded.Dispatch();
        }
        
        // exit early, no power left to quit.
        if (activePower == null)
            return;

        if(activePower.powerType == PowerupConfigData.Type.ODIE)
        {
            currentPowerUpTime = 0;
            powerUpFinished.Dispatch(activePower);
        }
    }

  

	/// <summary>
	/// Each frame, unless paused: runs down the active power, then may spawn a pickup, then
	/// advances the dance, then ages the pickup on screen.
	/// </summary>
	void Update ()
	{
		if (pausedForScreen)
		{
			return;
		}

        if (activePower)
        {
            // The countdown keeps going after it reaches zero, and the finished signal fires on
            // each frame until a listener clears activePower.
            currentPowerUpTime -= Time.deltaTime;

            DevDebug.Log("CT ::: " + currentPowerUpTime);

            if (activePower.powerType == PowerupConfigData.Type.INVISIBILITY || activePower.powerType == PowerupConfigData.Type.LASAGNA
             || activePower.powerType == PowerupConfigData.Type.POOKIE || activePower.powerType == PowerupConfigData.Type.TIMEFREEZE)
            {
                // These four types send the blink signal on every frame once under 2 seconds
                // remain; ODIE and TOM do not.
                if (currentPowerUpTime < 2)
                {
                    powerupBlink.Dispatch(activePower);
                }
            }
            
            if (currentPowerUpTime <= 0)
            {
                powerUpFinished.Dispatch(activePower);
            }
            else
            {
                powerUpTimerUpdated.Dispatch(activePower.duration, currentPowerUpTime);
               
            }
        }

        // Spawning needs at least one power instance and a nonzero level powerupIntervalMin.
        if(powers.Count > 0)
        if (Game.game.level.powerupIntervalMin != 0 && Game.game.level.powerupIntervalMin != 0)
        {
            powerupSponInterval -= Time.deltaTime;
            if (powerupSponInterval <= 0)
            {
                // The interval is refilled whether or not a pickup can spawn, so a busy attempt
                // waits a whole new interval.
                powerupSponInterval = GetPowerupSponInterval();

                if (!hasPowerPickup && activePower == null && powerOnScreen == null)
                {
                    hasPowerPickup = true;

                    // Candidate seats are those with no pickup that are not the hero's own seat.
                    freeSeats.Clear ();                        

                    foreach (Seat seat in Game.game.allSeats) 
                    {
                        if (seat.pickup == null && seat != Game.game.hero.data.seat) 
                        {
                            freeSeats.Add (seat);
                        }
                    }
                    // With no free seat, the rest of Update is skipped for this frame, including
                    // the dance and stay countdowns.
                    if (freeSeats.Count < 1) 
                    {
                        return;
                    }

                    int nextRandomSeatIndx = UnityEngine.Random.Range (0, freeSeats.Count);
                    Seat targetSeat = freeSeats [nextRandomSeatIndx];

                    int powerIndx = 0;
                    // Rolls within the total weight and picks the index whose range (previous
                    // total, current total] holds the roll. With totals 5, 8 and 10, a roll of 6.2
                    // gives index 1. A roll of exactly 0 matches no range and keeps index 0.
                    float randomValue = UnityEngine.Random.Range (0, weights [weights.Count-1]);

                  

                    for (int i = 0; i < weights.Count; i++) 
                    {
                        float previousWeight = i == 0 ? 0 : weights [i-1];
                        float currentWeight = weights [i];

                        if(randomValue > previousWeight  &&  randomValue <= currentWeight)
                        {
                            powerIndx = i;
                        }
                    }

                    // The first tutorial spawn is forced onto seat index 2 with a fixed power
                    // index, 0 for invisibility and 1 for ODIE, whatever the roll gave.
                    if (isIntroduceInvisibilityPowerupLevel && !tutPowerupSpawned)
                    {
                        targetSeat = Game.game.allSeats[2];
                        powerIndx = 0;
                    }

                    if (isIntroduceOdiePowerupLevel && !tutPowerupSpawned)
                    {
                        targetSeat = Game.game.allSeats[2];
                        powerIndx = 1;
                    }

                    powerOnScreen = powers [powerIndx];
                    powerOnScreen.transform.position = targetSeat.transform.position;
                    // The splash is placed one unit above the pickup and emits one particle.
                    pickupSplashFX.transform.position = powerOnScreen.transform.position + new Vector3 (0f, 1f, 0f);
                    powerOnScreen.glitter.gameObject.SetActive(true);
                    pickupSplashPS.Emit (1);
                    pickupSplashPS.startLifetime = pickupSplashPS.startLifetime;
                    Vector3 zOff = powerOnScreen.transform.position.GameZOffset() - new Vector3(0f, 0f, 2f);
                    powerOnScreen.transform.position += zOff;

                    // The seat and the pickup refer to each other; killPickupPower undoes both
                    // links.
                    powerOnScreen.seat = targetSeat;
                    powerOnScreen.seat.hasPickup = true;
                    targetSeat.pickup = powerOnScreen;

                    // The instance is reused, so visibility and blink state left over from its
                    // previous spawn are reset here.
                    powerOnScreen.isBlinking = false;
                    powerOnScreen.bodyR.enabled = true;
                    powerOnScreen.shadowR.enabled = true;

                  

                    powerOnScreen.gameObject.SetActive (true);

                    // On a tutorial level, the matching tutorial signal is sent each time that
                    // power type spawns, not only the first time.
                    if (isIntroduceInvisibilityPowerupLevel)
                    {
                        if (powerOnScreen.powerType == PowerupConfigData.Type.INVISIBILITY)
                        {
                            tutorialInvisibilityPowerupSpawned.Dispatch(powerOnScreen);
                            if(!tutPowerupSpawned)
                            {
                                tutPowerupSpawned = true;
                            }
                        }
                    }
                    else if (isIntroduceOdiePowerupLevel)
                    {
                        if (powerOnScreen.powerType == PowerupConfigData.Type.ODIE)
                        {
                            tutorialOdiePowerupSpawned.Dispatch(powerOnScreen);
                             if(!tutPowerupSpawned)
                            {
                                tutPowerupSpawned = true;
                            }
                        }
                    }

                    stayCount = pickupStayTime;

                    soundManager.PlaySound(CustomSoundMapping.Map.PowerupSpawn, SoundLayer.Main, false);
                }
            }
        }

        // Progress goes from 0 to 1 over the dance; for example, a 5 second dance with 2 seconds
        // left reports 0.6.
        if (tomIsDancing)
        {
            danceDuration -= Time.deltaTime;
            if (danceDuration <= 0)
            {
                tomDanceEnded.Dispatch();
            }
            else
            {
                float progress = 1 - danceDuration / powerTom.duration;
                tomDanceUpdate.Dispatch(progress);
            }
        }




        // Blinking is started only once per pickup, guarded by isBlinking. When the stay time runs
        // out, killPickupPower removes the pickup and cancels the blink.
        if (hasPowerPickup)
        {
            stayCount -= Time.deltaTime;
            if(stayCount < pickupBlinkTime && !powerOnScreen.isBlinking)
            {
                powerOnScreen.isBlinking = true;
                InvokeRepeating("Blinking", 0.1f, 0.1f);
            }

            if (stayCount <= 0)
            {
                killPickupPower();
            }
        }
    }
}
