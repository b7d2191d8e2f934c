/*
 * Drives the player character through a level. It turns touches and mouse clicks into seat choices
 * and walks the PolyNavAgent to the nearest usable hot spot of the chosen seat. On arrival it
 * sits, stands, collects pickups, starts powerups, or begs a patron for food. Per-frame work runs
 * through the updater delegate: an empty method before gameplay, GameplayUpdater while playing,
 * and Blinking added while a powerup blinks. Injected signals drive the level lifecycle, while
 * HeroData holds the shared state, seat and patron that every handler reads and writes. Feeding
 * progress arrives through Feeding, which launches a food piece toward the mouth once progress
 * passes a threshold derived from the meal duration and any speedup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using UnityEngine.Assertions;

[RequireComponent(typeof(PolyNavAgent))]
public class Hero : GameView {
    
    /// <summary>
    /// Awake calls AddListener on these signals straight away, so they must already be filled in
    /// when Awake runs.
    /// </summary>
    [Inject] public PowerUpStarted powerupStarted { get; set; }
    [Inject] public PowerUpFinished powerupFinished { get; set; }
    [Inject] public LevelInitialized levelInitialized { get; set; }
    [Inject] public GameObjectReferencesValid gameObjectReferencesValid { get; set; }
    [Inject] public GameplayStarted gameplayStarted { get; set; }
    [Inject] public LevelWon levelWon { get; set; }
    [Inject] public LevelFailed levelFailed { get; set; }
    [Inject] public FeedingStarted feedingStarted { get; set; }
    [Inject] public FeedingEnded feedingEnded { get; set; }
    [Inject] public FeedingUpdate feedingUpdate { get; set; }
    [Inject] public FoodLaunched foodLaunched { get; set; }
    [Inject] public HeroLeftPatron heroLeftPatron { get; set; }
    [Inject] public Caught caught { get; set; }
    [Inject] public ReviveStart reviveStart { get; set; }
    [Inject] public ReviveSuccess reviveSuccess { get; set; }
    [Inject] public ReviveFailed reviveFailed { get; set; }
    [Inject] public LevelTogglePause gamePausedSignal { get; set; }
    [Inject] public ItemConfigModel itemConfigModel { get; set; }
    [Inject] public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject] public InventoryStateModel inventoryStateModel { get; set; }
    [Inject] public CurrencyStateModel currencyStateModel { get; set; }
    [Inject] public CurrencyStateChanged currencyStateChanged { get; set; }
    [Inject] public PickedCurrency pickedCurrency { get; set; }
    [Inject] public PickedMisteryBox pickedMysteryBox { get; set; }
    [Inject] public SingleUseItemQuantuityChanged singleUseItemQuantuityChanged { get; set; }
    [Inject] public PowerUpBlink powerupBlink { get; set; }
    [Inject] public SoundManager soundManager { get; set; }
    [Inject] public VisualStyleConfigModel visualStyleConfigModel { get; set; }
    [Inject] public HeroSavedFromBeam heroSavedFromBeam { get; set; }
    [Inject] public ICrashTools crashTools { get; set; }
    [Inject] public ForcePress forcePressSignal { get; set; }

    
    public AudioSource steps;
    public GameObject startMarker;
    public Transform mouthLocator;
    public AnimationClip eatingAnimationClip;
    /// <summary>
    /// Not read in this class; food pieces are loaded by name from Resources in CatchFoodFrom.
    /// </summary>
    public List<Food> foodTemplates = new List<Food>();
    public HeroData data = new HeroData();
    public Transform visual;
    public Animator heroAnimator;
    Costume activeCostume;
    Costume oldCostume;
    public List<Costume> costumes = new List<Costume>();
    /// <summary>
    /// Facing chosen by StartFeeding, with x set to +1 or -1; LateUpdate copies this x into the
    /// visual's scale only while feeding or standing.
    /// </summary>
    private Vector3 flipping = new Vector3(1, 1, 1);
    /// <summary>
    /// Subtracted from y*5 to get the visual's depth, so a sitting hero sits 0.72 units further
    /// toward negative z than a walking hero at the same y.
    /// </summary>
    private float zOffsetTowardsCameraWhenWalking = 1f;
    private float zOffsetTowardsCameraWhenSitting = 1.72f;
    public Transform angelFX;
    public Transform costumeChangeFX;
    private PolyNavAgent _agent;
  
    /// <summary>
    /// Looks up the component once and caches it; RequireComponent on the class guarantees that the
    /// lookup finds one.
    /// </summary>
    public PolyNavAgent agent 
    {
        get {
            if (!_agent)
            {
                _agent = GetComponent<PolyNavAgent>();
            }
            return _agent;
        }
    }
    /// <summary>
    /// Holds the most recently spawned food piece from CatchFoodFrom and is replaced on every
    /// launch.
    /// </summary>
    [HideInInspector]
    public Transform activeFoodPiece;
    
    private static int cuteCostumeNameHash = Animator.StringToHash("Garfield_cute");

    /// <summary>
    /// Compared against shortNameHash of animator layer 0 to tell which state the hero animator is
    /// in.
    /// </summary>
    private static int entryState = Animator.StringToHash("Entry");
    private static int idleState = Animator.StringToHash("Idle");
    private static int walkingState = Animator.StringToHash("Walking");
    private static int beggingState = Animator.StringToHash("Begging");
    private static int eatingState = Animator.StringToHash("Eating");
    private static int afterEatingState = Animator.StringToHash("DecideAfterEating");
    private static int standingState = Animator.StringToHash("Standing");
    
    public Animator outfitAnimator;
    
    /// <summary>
    /// Both flags are true only during agent.SetDestination in StartWalkingToSeat; if ArrivedAtSeat
    /// runs inside that call, it sets the second flag so the caller does not overwrite the arrival
    /// state with WALKING.
    /// </summary>
    private bool settingDestination = false;
    private bool nearDestinationWhileSettingIt = false;

    /// <summary>
    /// Keeps its value across frames when nothing is pressed, so a right-click force press still
    /// holds after the button is released.
    /// </summary>
    private bool forcePress = false;
    /// <summary>
    /// Set after walking starts or after an arrival, so the next GameplayUpdater tick skips
    /// ProcessInput once and then clears it.
    /// </summary>
    private bool skipInputInThisTick = false;

    private bool isBlinking = false;
    private float blinkTime = 0.1f;
    /// <summary>
    /// Counts down from blinkTime; each time it drops below zero, Blinking flips the visual and
    /// resets it.
    /// </summary>
    private float blinkCurrentTime;

    private int tickCounter = 0;

    /// <summary>
    /// Fraction of feeding progress, from 0 to 1, at which checkEating triggers the eat animation
    /// and launches food.
    /// </summary>
    private float foodLaunchTimeParam = 0f;

    /// <summary>
    /// Maps a food name from the level's food list to prefab names; CatchFoodFrom uses only the
    /// first entry.
    /// </summary>
    private Dictionary<string, List<string>> foodToChoices;

    private Seat lastPickedSeat;

    private List<Vector2> reachableDestinations = new List<Vector2>();

    private delegate void Updater();

    /// <summary>
    /// Every listener added here is removed in OnDestroy, so the signals stop calling a destroyed
    /// hero.
    /// </summary>
    void Awake() 
    {
        base.Awake();
        
        gameObjectReferencesValid.AddListener(OnGameObjectReferencesValid);
        levelInitialized.AddListener(OnLevelInitialized);
        gameplayStarted.AddListener(OnGameplayStarted);
        feedingUpdate.AddListener(OnFeedingUpdate);
        levelWon.AddListener(OnLevelWon);
        levelFailed.AddListener(OnLevelFailed);
        reviveStart.AddListener(OnReviveStart);
        reviveSuccess.AddListener(OnReviveSuccess);
        reviveFailed.AddListener(OnReviveFailed);
        powerupStarted.AddListener(OnPowerStarted);
        powerupFinished.AddListener(OnPowerFinished);
        gamePausedSignal.AddListener(OnGamePaused);
        powerupBlink.AddListener(Blink);
    }

    void OnDestroy()
    {
        gameObjectReferencesValid.RemoveListener(OnGameObjectReferencesValid);
        levelInitialized.RemoveListener(OnLevelInitialized);
        gameplayStarted.RemoveListener(OnGameplayStarted);
        feedingUpdate.RemoveListener(OnFeedingUpdate);
        levelWon.RemoveListener(OnLevelWon);
        levelFailed.RemoveListener(OnLevelFailed);
        reviveStart.RemoveListener(OnReviveStart);
        reviveSuccess.RemoveListener(OnReviveSuccess);
        reviveFailed.RemoveListener(OnReviveFailed);
        powerupStarted.RemoveListener(OnPowerStarted);
        powerupFinished.RemoveListener(OnPowerFinished);
        gamePausedSignal.RemoveListener(OnGamePaused);
        powerupBlink.RemoveListener(Blink);
    }

    /// <summary>
    /// Registers itself as Game.game.hero, which CatchFoodFrom later reads. Game.game.level must
    /// exist here, because the food choices come from its visual style.
    /// </summary>
    void Start()
    {
        base.Start();
        
        // Gives the delegate a target before gameplay starts, so Update can invoke it without a
        // null check.
        updater += EmptyUpdater;
        Game.game.hero = this;
        
        foreach (Costume costume in costumes)
        {
            // Each costume animator is moved away from the visual at start; this works only if it
            // starts at a z of zero or more (see ToggleVisibility).
            ToggleVisibility(costume.animator);
        }


        foodToChoices = visualStyleConfigModel.GetConfig(Game.game.level.visualStyle).foodToChoices;
    }

    /// <summary>
    /// Multicast delegate invoked once per frame; every enable and disable path re-adds
    /// EmptyUpdater or GameplayUpdater, so the delegate never becomes null.
    /// </summary>
    private Updater updater;
    void EmptyUpdater() { }

    void InitializeHero()
    {
     
    }

    void FixedUpdate()
    {
        
    }

    void Update()
    {
        updater();
    }

    /// <summary>
    /// Does nothing once the hero is hibernated, won or failed, or while the game asks to skip
    /// updates. Otherwise it reads input, then handles a hero parked next to a patron every frame:
    /// a blocking patron keeps its hand raised and is kept from leaving, and when it stops
    /// blocking, feeding restarts here.
    /// </summary>
    void GameplayUpdater()
    {
        if (isHybernated() || hasFailed() || hasWon())
        {
            return;
        }

        if (Game.game.shouldSkipUpdater())
        {
            return;
        }

        // Skipping input for one tick stops the same press from being read again right after the
        // hero started walking or arrived.
        if ( !skipInputInThisTick )
        {
            ProcessInput();
        }
        else
        {
            skipInputInThisTick = false;
        }
        
        // True whenever data.patron is set, which ArrivedAtSeat does on arrival and LeavePatron
        // clears.
        if (isStandingByPatronForAnyReason())
        {
            if ( data.patron.isBlocking() )
            {
                data.patron.RaiseHand();
                data.patron.PreventFromLeaving();
            }
            else if ( !isFeeding() )
            {
                DevDebug.Log("START FEEDING");

                data.patron.LowerHand();

                DevDebug.Log("Hero.Update: START FEEDING");
                
                if(CanStartFeeding())
                {
                    StartFeeding(data.patron);
                }
                else
                {
                    Stand();
                }
            }
            
         
        }
    }

    /// <summary>
    /// Runs on both pause and unpause; the coroutine stops the walking loop one frame later.
    /// </summary>
    void OnGamePaused(bool _isPaused)
    {
        StartCoroutine("KillWalkSound");
    }


    /// <summary>
    /// Maps LASAGNA, INVISIBILITY and POOKIE to costume object names; any other power type leaves
    /// the costume unchanged.
    /// </summary>
    void OnPowerStarted(Powerup powerup)
    {

        string costumeOn = string.Empty;

        switch (powerup.powerType)
        {
            case PowerupConfigData.Type.LASAGNA:
                costumeOn = "Garfield_super";
                break;
            case PowerupConfigData.Type.INVISIBILITY:
                costumeOn = "Garfield_ghost";
                break;
            case PowerupConfigData.Type.POOKIE:
                costumeOn = "Garfield_cute";
                break;
        }

        if (costumeOn != string.Empty)
        {
            WearCostume(costumeOn);
        }

        // Resetting the flag lets the next blink signal restart Blinking for this power.
        isBlinking = false;
    }

    /// <summary>
    /// Ends the power's visuals: it removes Blinking, takes off the costume and restores the y
    /// scale to 1, because Blinking may have left it at 0.
    /// </summary>
    void OnPowerFinished(Powerup pow)
    {
        // A LASAGNA speedup ending mid-meal changes the begging time, so the launch threshold is
        // recomputed from the current speedup factor.
        if (pow.powerType == PowerupConfigData.Type.LASAGNA && isFeeding())
            calculateFoodLaunchStartTimeBasedOnSpeedups();

        updater -= Blinking;
        UnwearCostume();

        visual.localScale = new Vector3(visual.localScale.x, 1f, visual.localScale.z);
        isBlinking = false;
    }

    /// <summary>
    /// Returns false without a patron, true for a plain patron, and otherwise lets the patron's
    /// specific behaviour decide.
    /// </summary>
    private bool CanStartFeeding()
    {
        //havent we stumbled upon a missing patron?
        if (data.patron == null)
            return false;

        //normal path
        if (data.patron.specific == null)
            return true;

        //special path
        return data.patron.specific.CanFeed();
    }


    /// <summary>
    /// Called with the feeding progress of the current cycle. checkEating launches food once past
    /// the threshold; when the animator reaches DecideAfterEating, the cycle is closed and the hero
    /// either stops (level ended), stands (no patron or a blocking one), or starts another cycle
    /// with the same patron.
    /// </summary>
    public void Feeding(float progresParam)
    {
        checkEating(progresParam);

        if ( isDecidingWhatToDoAfterEating() )
        {
            data.patron.CompleteFeedingCycle();
            StopFeeding(true);

            // Completing the cycle and dispatching feedingEnded run other code, which can end the
            // level, so the state is checked again before acting.
            if ( hasWon() || hasFailed() )
            {
                return;
            }
		
            // data.patron is checked again for null here, after the completion and feedingEnded
            // calls above have run.
            if ( data.patron == null )
            {
                Stand();
            }
            else if ( data.patron.isBlocking() )
            {
                DevDebug.Log("Hero.Feeding: Stand");

                data.patron.PreventFromLeaving();
                Stand();
            }
            else
            {
                DevDebug.Log("Hero.Feeding: START FEEDING, state: " + data.state);
                
                if (!CanStartFeeding())
                {
                    Stand();
                }
                else
                {
                    StartFeeding(data.patron);
                }
                
            }
        }
    }
    
    public void Stand()
    {
        SwitchState(HeroData.State.STANDING);
    }

    /// <summary>
    /// Debug helper that logs the logical state next to a readable name for the animator's layer 0
    /// state, checking sub-state paths such as "Begging.Begging 1" by full name.
    /// </summary>
    public void logStates()
    {
        var animState = heroAnimator.GetCurrentAnimatorStateInfo(0);
        string animatorState;

        if (animState.shortNameHash == Hero.idleState)
        {
            animatorState = "Idle";
        }
        else if (animState.shortNameHash == Hero.walkingState)
        {
            animatorState = "Walking";
        }
        else if (animState.shortNameHash == Hero.beggingState)
        {
            animatorState = "Begging";
        }
        else if (animState.shortNameHash == Hero.eatingState)
        {
            animatorState = "Eating";
        }
        else if (animState.shortNameHash == Hero.afterEatingState)
        {
            animatorState = "DecideAfterEating";
        }
        else if (animState.IsName("Begging.Begging 1"))
        {
            animatorState = "Begging 1";
        }
        else if (animState.IsName("Begging.Begging 2"))
        {
            animatorState = "Begging 2";
        }
        else if (animState.IsName("Begging.Begging 3"))
        {
            animatorState = "Begging 3";
        }
        else if (animState.IsName("Idle.Sitting 1"))
        {
            animatorState = "Sitting 1";
        }
        else if (animState.IsName("Idle.Sitting 2"))
        {
            animatorState = "Sitting 2";
        }
        else if (animState.IsName("Idle.Sitting 3"))
        {
            animatorState = "Sitting 3";
        }
        else
        {
            animatorState = "???";
        }

        Debug.Log("hero == " + data.state.ToString() + ", animator == " + animatorState);
    }

    /// <summary>
    /// Sends the same trigger to the hero, every costume (shown or not) and the outfit, so
    /// whichever is visible plays in step with the rest.
    /// </summary>
    public void Trigger(string triggerName)
    {
        DevDebug.Log("<color=aqua>hero." + triggerName + "</color>");

        heroAnimator.SetTrigger(triggerName);
        foreach (Costume costume in costumes)
        {
            costume.animator.SetTrigger(triggerName);
        }

        if(outfitAnimator != null)
        {
            outfitAnimator.SetTrigger(triggerName);
        }

        animChangedInThisFrame = true;        
        
        // A costume without end-of-level animations is taken off for win, lose and beam-hit
        // triggers so the hero's own animation shows; it is kept in oldCostume so OnReviveSuccess
        // can put it back on.
        if (activeCostume != null && !activeCostume.hasAllAnimations)
        {
            if (triggerName == "win mega" || triggerName == "win small" || triggerName == "lose" || triggerName == "beam hit")
            {
                oldCostume = activeCostume;
                UnwearCostume();
            }
        }
    }
    
    /// <summary>
    /// For each clip currently playing, and then each clip about to play on layer 0, asks every
    /// AnimationGroupOptimizer to toggle by clip name.
    /// </summary>
    void GetAnimatorClipInfoHelper()
    {
        DevDebug.Log("<color=yellow> CURRENT CLIPS ... </color>");
        var animState = heroAnimator.GetCurrentAnimatorClipInfo(0);
        for (int i = 0; i < animState.Length; i++)
        {
            DevDebug.Log("<color=yellow> __ clip " + animState[i].clip.name + " on</color>");
            foreach (AnimationGroupOptimizer optimizer in Game.game.animationGroupOptimizers)
            {
                DevDebug.Log("<color=yellow> -- clip " + animState[i].clip.name + " on</color>");
                optimizer.Toggle(animState[i].clip.name);
            }

            DevDebug.Log("<color=yellow> ____________________________ </color>");
        }

        DevDebug.Log("<color=green> NEXT CLIPS ... </color>");
        var nextAnimState = heroAnimator.GetNextAnimatorClipInfo(0);
        for (int i = 0; i < nextAnimState.Length; i++)
        {
            DevDebug.Log("<color=green> __ clip " + nextAnimState[i].clip.name + " on</color>");
            foreach (AnimationGroupOptimizer optimizer in Game.game.animationGroupOptimizers)
            {
                DevDebug.Log("<color=green> -- clip " + nextAnimState[i].clip.name + " on</color>");
                optimizer.Toggle(nextAnimState[i].clip.name);
            }

            DevDebug.Log("<color=green> ____________________________ </color>");
        }
    }
    
    /// <summary>
    /// Stores the new state before touching the animator, then fires a trigger only when the
    /// animator's layer 0 state does not already match. HYBERNATED, WON and FAILED only record the
    /// state, so callers fire their own triggers for those.
    /// </summary>
    public void SwitchState(HeroData.State newState)
    {
        var oldState = data.state;
        data.state = newState;
        
        logStates();
        
		var animState = heroAnimator.GetCurrentAnimatorStateInfo(0);
        switch (newState)
        {
            case HeroData.State.HYBERNATED:
                // HERO DOES NOTHING IN THIS STATE!!
                break;
            case HeroData.State.SITTING:
                // SITTING matches the Idle animator state; the sitting animations are sub-states
                // of Idle, as logStates shows.
                if (animState.shortNameHash == Hero.idleState)
                {
                    DevDebug.Log("ALREADY in hero.Idle");
                }
                else
                {
                    Trigger("sit");
                }

                break;
            case HeroData.State.WALKING:
                if (animState.shortNameHash == Hero.walkingState)
                {
                    DevDebug.Log("ALREADY IN hero.Walking");
                }
                else
                {
                    Trigger("walk");
                }
                break;
            case HeroData.State.FEEDING:
                if (animState.shortNameHash == Hero.beggingState)
                {
                    DevDebug.Log("ALREADY IN hero.Begging");
                }
                else
                {
                    Trigger("beg");
                }
                break;
            case HeroData.State.STANDING:
                if ( animState.shortNameHash != Hero.standingState )
                {
                    DevDebug.Log("hero.stand");
                    Trigger("stand");
                }
                break;
            case HeroData.State.WON:
                break;
            case HeroData.State.FAILED:
                break;
        }
    }

    bool animChangedInThisFrame = false;
    /// <summary>
    /// Runs after movement: outside SITTING and HYBERNATED, the visual follows the agent-driven
    /// root with walking depth, and while feeding or standing it faces the patron.
    /// </summary>
    void LateUpdate()
    {
        if (data.state  != HeroData.State.SITTING && data.state != HeroData.State.HYBERNATED)
        {
            visual.transform.position = adjustZPositionForWalking(transform.position);
        }

        if (data.state == HeroData.State.FEEDING || data.state == HeroData.State.STANDING)
        {
            if (visual.localScale.x != flipping.x)
            {
                visual.localScale = new Vector3(flipping.x, visual.localScale.y, visual.localScale.z);
            }
        }

        Vector3 temp = new Vector3(visual.localScale.x, visual.localScale.y, visual.localScale.z);

        // With a costume on and POOKIE active, angelFX mirrors the visual: scale x becomes -1 when
        // the visual faces left, and otherwise takes the visual's own scale.
        if (activeCostume != null && Game.game.powerupManager.isPookieActive())
        {
            if (visual.localScale.x < 0)
            {
                temp = new Vector3(-1, visual.localScale.y, visual.localScale.z);
            }

            angelFX.transform.localScale = temp;
        }
        
        tickCounter++;

        if (animChangedInThisFrame)
        {
            animChangedInThisFrame = false;
        }
    }

    /// <summary>
    /// Depth grows with y, so a hero higher on screen is drawn behind one lower down. For example,
    /// y = 2 gives z = 2*5 - 1 = 9.
    /// </summary>
    public Vector3 adjustZPositionForWalking(Vector3 pos)
    {
        return new Vector3(pos.x, pos.y, pos.y * 5f - zOffsetTowardsCameraWhenWalking);
    }

    private bool pressedInPreviousFrame = false;
    
    /// <summary>
    /// Input is read as a hold. Touching a seat other than the start seat walks there. Any other
    /// case (no press, a blocker, an empty spot or the start seat) sends the hero back to the start
    /// seat, unless a force press is held away from the start seat, in which case the hero stays
    /// where it is.
    /// </summary>
    void ProcessInput()
    {
        Seat seat = null;
        bool pressedInThisFrame = false;

        if (Input.touchSupported) //ios detected!
        {
            //ios touch
            pressedInThisFrame = Input.touches.Length > 0;

            // A fresh touch clears the force state carried over from the previous press.
            if (pressedInPreviousFrame == false && pressedInThisFrame)
            {
                forcePress = false;
            }
            
            
            if (pressedInThisFrame)
            {
                var samplingIndex = Input.touches.Length - 1; // sample only from most recent touch.
                
                
                var sampledTouchPhase = Input.touches[samplingIndex].phase;
                var sampledTouch = Input.touches[samplingIndex];
                
                
                // A touch counts as a force press when its force is above seven eighths of its
                // maximum; for example, with a maximum of 6.4 it must exceed 5.6.
                forcePress = forcePress || ForceTouchPlugin.SupportsForceTouch() ? sampledTouch.GetForce() > (7f * sampledTouch.GetMaxForce() / 8) : false;
                
                var touchPos = new Vector3(sampledTouch.position.x, sampledTouch.position.y);
                var worldPos = Camera.main.ScreenToWorldPoint(new Vector3(sampledTouch.position.x, sampledTouch.position.y));

                seat = getSeatAt(worldPos);

                if (forcePress)
                {
                    forcePressSignal.Dispatch(touchPos);
                }
            }
        }
        else if ( Input.GetMouseButton(0) ) //Android
        {
            seat = getSeatAt( Camera.main.ScreenToWorldPoint ( Input.mousePosition ) );
            forcePress = false;
            pressedInThisFrame = true;
        }
        else if (Input.GetMouseButton(1)) //right-mouse simulates force touch
        {
            seat = getSeatAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            forcePress = true;
            pressedInThisFrame = true;
            forcePressSignal.Dispatch(Input.mousePosition);
        }
        
        // Touching the seat already targeted does nothing, so holding a finger on it does not
        // restart the path every frame.
        if (seat != null && seat != data.startSeat)
        {
            if (data.seat != seat)
            {
                DevDebug.Log("picked seat:" + seat.ToString() );
                StartWalkingToSeat (seat);
            }
        }
        else if(data.seat != data.startSeat) //not touching or touching inactive seat
        {
            DevDebug.Log("RELEASED, going to startSeat");
            logStates();

            if (forcePress == false || seat == data.startSeat)
            {
                // Close to home the hero sits at once instead of pathing a very short distance.
                if (nearEnoughStartSeat())
                {
                    DevDebug.Log("Near enough startSeat to snap back");
                    Sit(data.startSeat);
                }
                else
                {
                    StartWalkingToSeat(data.startSeat); 
                }    
            }
            

            DevDebug.Log("after StartWalkingToSeat:");
            logStates();
        }
        
        pressedInPreviousFrame = pressedInThisFrame;

    }

    /// <summary>
    /// The margin is 1.2 times the agent's stopping distance; for example, a stopping distance of
    /// 0.5 lets the hero snap back from up to 0.6 units from the start seat's stand-up spot.
    /// </summary>
    bool nearEnoughStartSeat()
    {
        var epsilon = agent.stoppingDistance * 1.2f; //the spots are not that far from each other. there is chance for snapping back to startSeat instead of snapping to the other reachable seat
        var position = new Vector2(transform.position.x, transform.position.y);
        var destinationStart = new Vector2(data.startSeat.standupSpot.position.x, data.startSeat.standupSpot.position.y);
        var distance = Vector2.Distance(position, destinationStart);
        
        DevDebug.Log("distance: " + distance + ", epsilon: " + epsilon);
        return distance <= epsilon;
    }

    /// <summary>
    /// Returns the first active power placed on the seat, or null if there is none.
    /// </summary>
    Powerup getPowerupOnSeat(Seat seat)
    {
        foreach (Powerup pow in Game.game.powerupManager.powers)
        {
            if (pow.seat == seat)
            {
                return pow;
            }
        }

        return null;
    }

    /// <summary>
    /// A zero-direction raycast acts as a point test at the touch position. Any TouchBlocker under
    /// the point cancels the touch; otherwise the hit with the smallest transform z wins. The
    /// result is null if that object has no Seat.
    /// </summary>
    Seat getSeatAt(Vector3 position)
    {
        int mask = LayerMask.GetMask("TouchAreas", "TouchBlockers");
        var hits = Physics2D.RaycastAll(position, Vector2.zero, 0.01f, mask);
        
        if (hits.Length == 0)
        {
            Debug.Log("NO INTERSECTIONS");
            return null;
        }

        var winner = hits[0];
        float closest = 1000000f;
        int indexOfClosest = -1;
        
        for (int i = 0; i < hits.Length; i++) // ARE WE TOUCHING ANY BLOCKERS?
        {
            if (hits[i].collider.gameObject.CompareTag("TouchBlocker"))
            {
                Debug.Log("BLOCKER!");
                return null;
            }

            if ( hits[i].transform.position.z < closest ) //closest hit with touch area wins TOUCH capture
            {
                closest = hits[i].transform.position.z;
                indexOfClosest = i;
            }
        }

        winner = hits[indexOfClosest];

        return winner.collider.gameObject.GetComponent<Seat>();
    }

    public bool isHybernated()
    {
        return data.state == HeroData.State.HYBERNATED;
    }

    public bool isWalking()
    {
        return data.state == HeroData.State.WALKING;
    }

    public bool isFeeding()
    {
        return data.state == HeroData.State.FEEDING;
    }

    public bool isStanding()
    {
        return data.state == HeroData.State.STANDING;
    }

    /// <summary>
    /// Sitting on the start seat, the same condition under which ReactToBeamHit ignores beams.
    /// </summary>
    public bool isSafe()
    {
        return data.state == HeroData.State.SITTING && data.seat == data.startSeat;
    }

    public bool hasFailed()
    {
        return data.state == HeroData.State.FAILED;
    }

    public bool hasWon()
    {
        return data.state == HeroData.State.WON;
    }

    public bool isPlaying()
    {
        return data.state != HeroData.State.HYBERNATED
            && data.state != HeroData.State.FAILED
            && data.state != HeroData.State.WON;
    }

    public bool isStandingByPatronForAnyReason()
    {
        return data.patron != null;
    }
    
    public bool isDecidingWhatToDoAfterEating()
    {
        return heroAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == Hero.afterEatingState; 
    }

    /// <summary>
    /// Point test for whether the hero's position lies inside the start seat's own touch-area
    /// collider.
    /// </summary>
    public bool inSafeZone()
    {
        int mask = LayerMask.GetMask("TouchAreas");
        var hits = Physics2D.RaycastAll(transform.position, Vector2.zero, 100, mask);

        for (var i = 0; i < hits.Length; i++)
        {
            if ( hits[i].collider.gameObject == data.startSeat.gameObject )
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// If the hero is not walking, it notifies the patron, clears data.patron, and then dispatches
    /// heroLeftPatron with the former patron. A blocking patron lowers its hand whether or not the
    /// hero is walking.
    /// </summary>
    public void LeavePatron()
    { 
		
        if( data.patron.isBlocking() )
        {   
            data.patron.LowerHand();
        }
        if (!isWalking())
        {
            data.patron.PlayerLeaving();

            Debug.Log("LEAVING PATRON: " + data.patron);
            var patron = data.patron;
            data.patron = null;
            heroLeftPatron.Dispatch(patron);
        }
    }

    /// <summary>
    /// Puts both the root and the visual on the start seat's sitting spot with sitting depth, then
    /// fires "restart" on every animator.
    /// </summary>
    public void PutAtStartSeat()
    {
        if (data.startSeat == null)
        {
            Debug.LogError("Start seat not initialized");
            crashTools.AddBreadCrumb("Hero_PutAtStartSeat_Start_Seat_Not_Initialized");
        }

        data.seat = data.startSeat;
        transform.position = data.startSeat.sittingSpot.position;
        visual.transform.position = data.startSeat.sittingSpot.position;
        adjustZAtStartSeat(data.startSeat.sittingSpot.position);
        Trigger("restart");
    }

    /// <summary>
    /// Stops the agent and snaps to the seat's sitting spot. SwitchState runs before the move, so
    /// the "sit" trigger goes out even if the animator is still walking.
    /// </summary>
    public void Sit(Seat seat)
    {
        agent.Stop();

        data.seat = seat;

        DevDebug.Log("SIT");

        SwitchState(HeroData.State.SITTING);

        Vector3 sittingSpotPosition = data.seat.sittingSpot.position;

        transform.position = sittingSpotPosition;

        visual.transform.position = data.seat.sittingSpot.position;
        adjustZAtStartSeat(sittingSpotPosition);

        return;
    }

    /// <summary>
    /// Same rule as walking depth but with the sitting offset; for example, y = 2 gives z = 10 -
    /// 1.72 = 8.28.
    /// </summary>
    void adjustZAtStartSeat(Vector3 seatPos)
    {
        visual.transform.position = new Vector3(seatPos.x, seatPos.y, seatPos.y * 5f - zOffsetTowardsCameraWhenSitting);
    }

    /// <summary>
    /// Moves only the root; the visual follows in LateUpdate once the state is no longer SITTING.
    /// </summary>
    public void StandUp()
    {
        transform.position = data.seat.standupSpot.position;
    }

    /// <summary>
    /// Leaves whatever the hero was doing: a sitting hero stands up and is marked so it can sit
    /// back down if no path is found, a feeding hero ends the cycle unfinished, and any patron is
    /// left. It then targets the closest hot spot that is neither on an obstacle nor outside the
    /// play area, measured in a straight line from the agent.
    /// </summary>
    public void StartWalkingToSeat(Seat seat)
    {
        DevDebug.Log("Start walking to " + seat.name);

        soundManager.StopSound (CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main);
        soundManager.PlaySound (CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main, true);


        bool nonstop = false;
        switch (data.state)
        {
            case HeroData.State.SITTING:
                nonstop = true;
                StandUp();
                break;
            case HeroData.State.FEEDING:
                StopFeeding(false);
                break;
        }

        if (isStandingByPatronForAnyReason())
        {
            LeavePatron();
        }

        var minDistance = 1e13f;
        var destinationIndex = -1;

        reachableDestinations.Clear();

        float distance = 0f;
        for (int i = 0; i < seat.hotSpots.Count; i++)
        {
            var hotSpot = seat.hotSpots[i];
            if ( colidingWithObstacles(hotSpot.position) == false && insidePlayArea(hotSpot.position) )
            {
                var vectorToSeat = (Vector2)hotSpot.position - agent.position;

                distance = vectorToSeat.magnitude;

                if (distance < minDistance)
                {
                    destinationIndex = i;
                    minDistance = distance;
                }
            }
        }

        // With no usable hot spot it returns, but the walking sound, stand-up and leaving the
        // patron above have already happened.
        if (destinationIndex == -1)
        {
            DevDebug.Log("DIDN'T FIND ANY PATHS");
            return;
        }


        var closestDestination = (Vector2)seat.hotSpots[destinationIndex].position;

        var formerSeat = data.seat;

        // The new seat is stored before SetDestination because ArrivedAtSeat reads data.seat and
        // may run during that call.
        data.seat = seat;

        DevDebug.Log("agent.SetDestination");
        agent.Stop();
        settingDestination = true;
        nearDestinationWhileSettingIt = false;
        if (agent.SetDestination(closestDestination, ArrivedAtSeat))
        {
            DevDebug.Log("FOUND PATH to (" + closestDestination.x + "," + closestDestination.y + ")");

            // If arrival already happened inside SetDestination, ArrivedAtSeat has set the final
            // state, so WALKING must not overwrite it.
            if (nearDestinationWhileSettingIt == false)
            {
                SwitchState(HeroData.State.WALKING);
            }
        }
        else
        {
            Debug.LogError("DIDNT FIND PATH");
            crashTools.AddBreadCrumb("Hero_StartWalkingToSeat_Did_Not_Find_Path");
            if ( nonstop )
            {
                Sit (formerSeat);
            }
        }
        settingDestination = false;

        skipInputInThisTick = true;  //skip input because we might catch a food while starting walking
        
        DevDebug.Log("StartWalkingToSeat end");
    }


    /// <summary>
    /// Point test against the Obstacles layer; a hot spot with any obstacle under it is skipped.
    /// </summary>
    public bool colidingWithObstacles(Vector2 position)
    {
        int mask = LayerMask.GetMask("Obstacles");
        var hit = Physics2D.Raycast(position, Vector2.zero, 1, mask);

        if (hit.collider != null)
        {
            DevDebug.Log("   ELIMINATED because of collision with " + hit.collider.gameObject.name);
        }
        
        return hit.collider != null;
    }

    /// <summary>
    /// The comparisons are strict, so a point exactly on the edge counts as outside. Until
    /// OnGameObjectReferencesValid fills playAreaBounds, the default empty bounds reject every
    /// point.
    /// </summary>
    public bool insidePlayArea(Vector2 position)
    {
        var insidePlayArea =  position.x > playAreaBounds.min.x
                              && position.x < playAreaBounds.max.x
                              && position.y > playAreaBounds.min.y
                              && position.y < playAreaBounds.max.y    ;

        return insidePlayArea;
    }

    public void ArrivedAtSeatWhileProbing(bool hasArrived)
    {
        DevDebug.Log("ARRIVED WHILE PROBING");
    }

    /// <summary>
    /// Ignores calls where the agent reports no arrival. A patron's specific behaviour may take
    /// over arrival entirely; otherwise the hero takes the seat's patron and sits on the start
    /// seat, or handles the seat's power, pickup and patron in that order. Input is skipped for the
    /// next tick in every arrived case.
    /// </summary>
    public void ArrivedAtSeat(bool hasArrived)
    {
        DevDebug.Log("ARRIVED while in "+ data.state.ToString());

        if (hasArrived)
        {
            
            if (settingDestination)
            {
                DevDebug.Log("NEAR DESTINATION WHILE SETTING IT");
                nearDestinationWhileSettingIt = true;
            }

            soundManager.StopSound (CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main);


            if ( ! ArrivalOverride(data.seat.patron) )
            {
                data.patron = data.seat.patron;
                if (data.seat == data.startSeat)
                {
                    DevDebug.Log("AT START SEAT ==> SITING");
                    Sit(data.startSeat);
                }
                else
                {
                    Powerup power = getPowerupOnSeat(data.seat);
                    if (power != null)
                    {
                        powerupStarted.Dispatch(power);
                        if (data.patron == null)
                        {
                            Stand();
                        }
                    }

                    if (data.seat.pickup)
                    {
                        Pickup pickup = data.seat.pickup;

                        // Both mystery box variants add one to the inventory and the level
                        // counter; currency only counts for the level. Every pickup is removed
                        // after it is handled.
                        if (pickup.pickupType == "mystery" || pickup.pickupType == "mysteryChristmas")
                        {
                            Game.game.mysteryBoxesCollectedInLevel++;
                            bool changed = inventoryStateModel.IncreaseQuantity("MysteryBox", 1);
                            singleUseItemQuantuityChanged.Dispatch("MysteryBox", "MysteryBox");
                            soundManager.PlaySound(CustomSoundMapping.Map.PowerupTaken, SoundLayer.Main, false);
                        }
                        else if(pickup.pickupType == "mysteryPremium" || pickup.pickupType == "mysteryPremiumChristmas")
                        {
                            Game.game.mysteryBoxesPremiumCollectedInLevel++;
                            bool changed = inventoryStateModel.IncreaseQuantity("MysteryBoxPremium", 1);
                            singleUseItemQuantuityChanged.Dispatch("MysteryBoxPremium", "MysteryBoxPremium");
                            soundManager.PlaySound(CustomSoundMapping.Map.PowerupTaken, SoundLayer.Main, false);
                        }
                        else if (pickup.pickupType == "currency")
                        {
                            Game.game.hardCurrencyCollectedInLevel++;
                        }

                        pickup.Kill();
                    }

                    if (data.patron)
                    {
                        soundManager.PlaySound(CustomSoundMapping.Map.GarfieldBeggingLoop, SoundLayer.Main, false);
                        if (data.patron.isBlocking())
                        {
                            DevDebug.Log("AT BLOCKING PATRON");
                            data.patron.RaiseHand();

                            soundManager.PlaySound(CustomSoundMapping.Map.PatronBlockDeny, SoundLayer.Main, false);

                            data.patron.PreventFromLeaving();

                            Stand();
                        }
                        else
                        {
                            //no computation required - nothing to eat

                            if (CanStartFeeding() == false)
                            {
                                Stand();
                            }
                            else //start begging
                            {
                                DevDebug.Log("AT AVAILABLE PATRON");
                                DevDebug.Log("Hero.ArrivedAtSeat: START FEEDING");

                                StartFeeding(data.patron);
                            }
                        }
                    }

                    // A seat with neither power nor patron leaves the hero standing there.
                    if ((power == null) && (data.patron == null))
                    {
                        Stand();
                    }
                }
            }

            Debug.Log("<color=red>skip input = TRUE</color>");
            skipInputInThisTick = true;  //skip input because we might catch a food while changing the animation state
        }
    }

    /// <summary>
    /// Returns false when there is no patron or no specific behaviour. It reads data.seat.patron,
    /// which is the same patron that ArrivedAtSeat passes in.
    /// </summary>
    public bool ArrivalOverride(Patron patron)
    {
        if (patron == null || patron.specific == null)
        {
            return false;
        }

        return data.seat.patron.specific.OverrideArrival();
    }



    /// <summary>
    /// SwitchState fires "beg" and the launch threshold is set for this cycle. The eat flag is
    /// cleared so checkEating fires once, and the hero faces the patron, counting same-x as facing
    /// right. The dispatch uses data.patron.
    /// </summary>
    public void StartFeeding(Patron patron)
    {
        Debug.Log("START FEEDING (" + data.patron + ")");

        SwitchState(HeroData.State.FEEDING);

        calculateFoodLaunchStartTimeBasedOnSpeedups();
        
        data.eatingAnimTriggered = false;

        Debug.Log("dispatch FeedingStarged:");
        feedingStarted.Dispatch(data.patron);
        
        var toPatron = data.patron.transform.position - transform.position;
        
        if (toPatron.x >= 0)
        {
            flipping = new Vector3(1, 1, 1);
        }
        else
        {
            flipping = new Vector3(-1, 1, 1);
        }
    }

    /// <summary>
    /// The begging time is the meal duration divided by the speedup, and the launch point is where
    /// the eating clip still fits before the end. For example, a meal of 4 with LASAGNA gives 2,
    /// and a clip of 0.5 gives (2 - 0.5) / 2 = 0.75.
    /// </summary>
    private void calculateFoodLaunchStartTimeBasedOnSpeedups()
    {
        float beggingTime = data.patron.config.mealDuration * (1f / feedingSpeedupFactor());
        float eatingAnimLength = beggingTime - eatingAnimationClip.length;
        
        // When the clip is as long as the begging time or longer, this logs an error, but the
        // threshold is still stored at 0 or below, so food launches on the first progress update.
        if (eatingAnimLength <= 0)
        {
            Debug.LogError("Begging time mustn't be shorter than eating animation length!");
            crashTools.AddBreadCrumb("Hero_calculateFoodLaunchStartTimeBasedOnSpeedups_Begging_Time_Shorter_Then_Eating_Animation_Length");
        }
        
        foodLaunchTimeParam = eatingAnimLength / beggingTime;
    }

    private float lasagnaSpeedupFactor = 2f;

    /// <summary>
    /// Returns 2 only while LASAGNA is the active power, and 1 otherwise.
    /// </summary>
    public float feedingSpeedupFactor()
    {
        if (Game.game.powerupManager.activePower &&
            Game.game.powerupManager.activePower.powerType == PowerupConfigData.Type.LASAGNA)
        {
            return lasagnaSpeedupFactor;
        }

        return 1f;
    }

    /// <summary>
    /// The eatingAnimTriggered flag limits this to one eat trigger and one food launch per feeding
    /// cycle.
    /// </summary>
    void checkEating(float progressParam)
    {
        if ( (progressParam >= foodLaunchTimeParam) && !data.eatingAnimTriggered)
        {
            data.eatingAnimTriggered = true;
            Trigger("eat");
            CatchFoodFrom(data.patron);
        }
    }

    public void StopFeeding(bool cycleFinished)
    {
        feedingEnded.Dispatch(data.patron, cycleFinished);
    }

    /// <summary>
    /// Beams are ignored while sitting at the start seat or standing inside its area. INVISIBILITY
    /// turns a hit into heroSavedFromBeam, and only a playing hero dispatches caught.
    /// </summary>
    public void ReactToBeamHit()
    {
        if ((data.state == HeroData.State.SITTING && data.seat == data.startSeat) || inSafeZone())
        {
            return;
        }

        if (Game.game.powerupManager.activePower && Game.game.powerupManager.activePower.powerType == PowerupConfigData.Type.INVISIBILITY)
        {
            heroSavedFromBeam.Dispatch();
            return;
        }
        
        if(isPlaying()) 
        {
            soundManager.StopSound (CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main);
            caught.Dispatch();
        } 
    }

    /// <summary>
    /// The order of trigger and state change differs from MegaWin but has no effect, because
    /// SwitchState to WON fires no trigger.
    /// </summary>
    void FeebleWin()
    {
        Trigger("win small");
        
        DevDebug.Log("Hero.FebbleWin => WON");

        SwitchState(HeroData.State.WON);
        agent.Stop();
    }

    void MegaWin()
    {
        DevDebug.Log("Hero.MegaWin => WON");

        SwitchState(HeroData.State.WON);
        
        Trigger("win mega");
        
        agent.Stop();
    }

    void FailCaught()
    {
        DevDebug.Log("Hero.FailCaught => trigger (beam hit)");

        Trigger("beam hit");
        Fail();
    }

    void FailTimeOut()
    {
        DevDebug.Log("Hero.FailTimeOut");

        Trigger("lose");
        Fail();
    }

    void FailObjectiveUnfulfilled()
    {
        DevDebug.Log("Hero.FailObjectiveUnfulfilled");

        Trigger("lose");
        Fail();
    }

    void FailAllPatronsLeft()
    {
        DevDebug.Log("Hero.FailAllPatronsLeft");

        Trigger("lose");
        Fail();
    }

    /// <summary>
    /// Every fail path ends here after firing its own animation trigger, which also takes off a
    /// costume lacking that animation.
    /// </summary>
    void Fail()
    {
        DevDebug.Log("Hero.Fail => FAILED!");

        SwitchState(HeroData.State.FAILED);
        agent.Stop();
    }

    /// <summary>
    /// Picks a random food from the level list; the integer Random.Range excludes its upper bound,
    /// so a list of 3 yields index 0 to 2. It loads the first prefab choice for that food, spawns
    /// it at the patron, and flies it to the mouth locator at the visual's depth.
    /// </summary>
    public void CatchFoodFrom(Patron patron)
    {
        Debug.Log("CATCH FOOD FROM: " + patron);

        int foodIndex = Random.Range(0, Game.game.level.foodList.Count);
        string foodName = Game.game.level.foodList[foodIndex];

        List<string> foodchoices; 
        foodToChoices.TryGetValue(foodName, out foodchoices);

        var foodPrefab = Resources.Load("Prefabs/Food/" + foodchoices[0]);
        var foodObject = Instantiate(foodPrefab) as GameObject;

        activeFoodPiece = foodObject.transform;

        Food food = activeFoodPiece.GetComponent<Food>();
        food.transform.position = patron.visual.transform.position;

        // Double-points patrons get a copy of the food's first child, rotated, with the two pieces
        // pushed 0.2 units apart to the left and right.
        if (patron.config.doublePoints)
        {
            if (food.transform.childCount > 0)
            {
                var child = food.transform.GetChild(0);
                var foodCopy = Instantiate(child.gameObject, child.transform.position, Quaternion.identity);
                float pixel = 0.2f;
                child.transform.position += new Vector3(-pixel, 0, 0);
                foodCopy.transform.rotation = Quaternion.Euler(0f, 180f, 60f);
                foodCopy.transform.parent = food.transform;
                foodCopy.transform.position += new Vector3(pixel, 0, 0);
            }
        }

        var mouthLocatorPosition = new Vector3(Game.game.hero.mouthLocator.transform.position.x,Game.game.hero.mouthLocator.transform.position.y,Game.game.hero.visual.transform.position.z );

        food.StartFlyingTo(mouthLocatorPosition, Game.game.hero.transform.position.y, patron.visual.transform.position.z);

        foodLaunched.Dispatch(food, patron);
    }

    /// <summary>
    /// The effect copy is unparented so it stays where the costume changed, and is placed one unit
    /// lower in z than the visual.
    /// </summary>
    void playCostumeChangeFX()
    {
        GameObject changeFX = Instantiate(costumeChangeFX.gameObject);
        changeFX.transform.parent = null;
        changeFX.transform.position = new Vector3(visual.transform.position.x, visual.transform.position.y, visual.transform.position.z - 1);
        changeFX.SetActive(true);
    }

    /// <summary>
    /// Removes any current costume first, then shows every costume whose object name matches and
    /// hides the hero if the costume replaces it. The outfit toggle runs once per call, so wearing
    /// over a costume toggles it twice overall.
    /// </summary>
    public void WearCostume(string costumeName)
    {
        if (activeCostume != null)
        {
            UnwearCostume();
        }

        for(int i = 0; i < costumes.Count; i++)
        {
            bool foundActiveCostume = costumeName == costumes[i].animator.gameObject.name;
            if (foundActiveCostume)
            {
                activeCostume = costumes[i];
                ToggleVisibility(activeCostume.animator);

                if (activeCostume.replacesHero)
                {
                    ToggleVisibility(heroAnimator);
                }
            }
        }

        if (costumeName == "Garfield_cute")
        {
            angelFX.gameObject.SetActive(true);
        }

        playCostumeChangeFX();
        ToggleVisibilityForOutfit();
    }

    /// <summary>
    /// Undoes WearCostume in reverse and clears activeCostume. The y scale is reset because
    /// Blinking may have left the visual flattened.
    /// </summary>
    public void UnwearCostume()
    {
        if (activeCostume == null)
        {
            return;
        }
        
        if (activeCostume.replacesHero)
        {
            ToggleVisibility(heroAnimator);
        }
		
        ToggleVisibility(activeCostume.animator);
        if (activeCostume.animator.name == "Garfield_cute")
        {
            angelFX.gameObject.SetActive(false);
        }


        activeCostume = null;
        playCostumeChangeFX();
        ToggleVisibilityForOutfit();

        visual.localScale = new Vector3(visual.localScale.x, 1f, visual.localScale.z);
    }

    /// <summary>
    /// Puts the animator at the visual's position, or 100000 units lower in z, choosing by the sign
    /// of its current z. It only alternates while the shown position has a z of zero or more.
    /// </summary>
    public void ToggleVisibility(Animator costumeOrHero)
    {
        var distance = costumeOrHero.transform.position.z < 0f ? 0f : -100000f;
        costumeOrHero.transform.position = new Vector3(visual.transform.position.x, visual.transform.position.y, visual.transform.position.z + distance);
    }

    /// <summary>
    /// Alternates the outfit between full scale and zero scale each call, so it follows costume
    /// changes in pairs.
    /// </summary>
    public void ToggleVisibilityForOutfit()
    {
        if(outfitAnimator != null)
        {
            if(outfitAnimator.gameObject.transform.localScale.x < 1f)
            {
                outfitAnimator.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                outfitAnimator.gameObject.transform.localScale = new Vector3(0f,0f,0f);
            }
        }
    }

    private Bounds playAreaBounds;
    private void memorizePlayAreaBounds()
    {

    }
    
    
    /// <summary>
    /// The collider is enabled briefly because its bounds are empty while disabled; its original
    /// enabled state is restored afterwards.
    /// </summary>
    private void OnGameObjectReferencesValid()
    {
        var col = Game.game.polyNav.GetComponent<BoxCollider2D>();
        var colenabled = col.enabled; //Awake is not yet called
        col.enabled = true;
        playAreaBounds = col.bounds;
        col.enabled = colenabled;
    }

    /// <summary>
    /// The state is set directly instead of through SwitchState, so no state trigger fires; the
    /// only animation event is "restart" from PutAtStartSeat.
    /// </summary>
    void OnLevelInitialized(LevelData levelData)
    {
        data.startSeat = startMarker.GetComponent<Seat>();

        Debug.Log("Hero.OnLevelInitialized = > HYBERNATED");
        data.state = HeroData.State.HYBERNATED;
        data.eatingAnimTriggered = false;
        data.patron = null;
        PutAtStartSeat();
        
        isBlinking = false;
    }

    void OnGameplayStarted()
    {
        DevDebug.Log("Hero.OnGameplayStarted => SITTING");
        data.state = HeroData.State.SITTING;
        EnableGameplayUpdater();
    }
    /// <summary>
    /// Removing before adding keeps GameplayUpdater from being subscribed twice and running twice
    /// per frame.
    /// </summary>
    void EnableGameplayUpdater()
    {
        updater -= EmptyUpdater;
        updater -= GameplayUpdater;
        updater += GameplayUpdater;
    }

    /// <summary>
    /// Drops gameplay and blinking and leaves exactly one EmptyUpdater, so Update still has a
    /// target.
    /// </summary>
    void DisableGameplayUpdater()
    {
        updater -= Blinking;
        updater -= GameplayUpdater;
        updater -= EmptyUpdater;
        updater += EmptyUpdater;
    }

    void OnLevelWon(bool massive)
    {
        // Captured before the win methods change the state, because they overwrite FEEDING with
        // WON.
        bool wasFeeding = data.state == HeroData.State.FEEDING;
		DevDebug.Log("Hero RECEIVED OnLevelWon");
		
		if (massive)
        {
            MegaWin();
        }
        else
        {
            FeebleWin();
        }
        
        visual.localScale = new Vector3(visual.localScale.x, 1f, visual.localScale.z);


        if (wasFeeding)
        {
            StopFeeding(false);
        }

        StartCoroutine("KillWalkSound");
        
        DisableGameplayUpdater();
    }

    IEnumerator KillWalkSound()
    {
        // Yielding 0 resumes on the next frame, so the sound stops one frame after the call.
        yield return 0;

        soundManager.StopSound (CustomSoundMapping.Map.GarfieldWalkingLoop, SoundLayer.Main);
    }

    /// <summary>
    /// Causes not listed in the switch skip the trigger and the state change but still run the
    /// cleanup below.
    /// </summary>
    void OnLevelFailed(Game.LevelEndCause cause)
    {
        bool wasFeeding = data.state == HeroData.State.FEEDING;
        switch (cause)
        {
            case Game.LevelEndCause.FAIL_CAUGHT:
                FailCaught();
                break;
            case Game.LevelEndCause.FAIL_TIME_OUT:
                FailTimeOut();
                break;
            case Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED:
                FailObjectiveUnfulfilled();
                break;
            case Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT:
                FailAllPatronsLeft();
                break;
        }

        visual.localScale = new Vector3(visual.localScale.x, 1f, visual.localScale.z);

        if (wasFeeding)
        {
            StopFeeding(false);
        }

        StartCoroutine("KillWalkSound");
        
        DisableGameplayUpdater();
    }

    void OnReviveStart(ModalPopupRevive.ReasonForRevive reason, float reviveTime, bool showCacheButtonRevive)
    {
        if (data.state == HeroData.State.FEEDING)
        {
            StopFeeding(false);
        }
        
        StartCoroutine("KillWalkSound");
        DisableGameplayUpdater();
    }

    /// <summary>
    /// Returns the hero to the start seat with no patron and puts back any costume that an
    /// end-of-level trigger removed before gameplay updates resume.
    /// </summary>
    void OnReviveSuccess(int additionalTimeRevive)
    {
        PutAtStartSeat();

        DevDebug.Log("SITTING in Hero.OnReviveSuccess");

        data.patron = null;
        data.state = HeroData.State.SITTING;
        
		//if we have an active costume, wear it back

        if (oldCostume != null)
        {
            WearCostume(oldCostume.animator.gameObject.name);
            oldCostume = null;
            
        }

        EnableGameplayUpdater();
    }

    void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
    {
        
    }

    /// <summary>
    /// Only the first blink signal starts Blinking; later ones are ignored until isBlinking is
    /// cleared by a power starting or finishing, or by level init.
    /// </summary>
    void Blink(Powerup powerup)
    {
        if (isBlinking == false)
        {
            isBlinking = true;
            blinkCurrentTime = blinkTime;
            updater -= Blinking;
            updater += Blinking;
        }
    }

    /// <summary>
    /// Flattens and restores the visual's y scale every blinkTime seconds, about every 6 frames at
    /// 60 fps, and hides angelFX during the flat phase while POOKIE is active. It removes itself
    /// once no costume is worn.
    /// </summary>
    void Blinking()
    {
        if (activeCostume == null)
        {
            updater -= Blinking;
            return;
        }

        blinkCurrentTime -= Time.deltaTime;
        if (blinkCurrentTime < 0)
        {
            blinkCurrentTime = blinkTime;
            if (visual.localScale.y < 1f)
            {
                visual.localScale = new Vector3(visual.localScale.x, 1f, visual.localScale.z);
                if (Game.game.powerupManager.isPookieActive())
                {
                    angelFX.gameObject.SetActive(true);
                }

            }
            else
            {
                visual.localScale = new Vector3(visual.localScale.x, 0f, visual.localScale.z);
                if (Game.game.powerupManager.isPookieActive())
                {
                    angelFX.gameObject.SetActive(false);
                }
            }
        }
    }

    void OnFeedingUpdate(float param, Patron patron)
    {
    }
}
