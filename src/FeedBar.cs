/*
 * Drives a radial feeding bar that follows a patron's emoticon icon. Start subscribes it to the
 * mood, feeding and teleport signals, and OnDestroy unsubscribes it. Feeding updates set the fill,
 * and mood changes recolour the circle. A completed feed cycle plays a pulse before the bar hides
 * itself. Per-frame work runs through the updater delegate: PulseUpdater is added during a pulse
 * and removes itself once the clip length has elapsed.
 */
using TabTale;
using TabTale.Plugins.PlayerPrefsEx;
using UnityEngine;
using UnityEngine.UI;

public class FeedBar : GameView
{
    [Inject]
    public PatronSwitchMood patronSwitchMood
    { get; set;}

    [Inject]
    public FeedingUpdate feedingUpdate
    { get; set;}

    [Inject]
    public FeedingStarted feedingStarted
    { get; set;}

    [Inject]
    public FeedingEnded feedingEnded
    { get; set;}

    [Inject]
    public TeleportationSucceeded teleportationSucceeded
    { get; set;}


    public Sprite emoticonGreen;
	public Sprite emoticonOrange;
	public Sprite emoticonRed;
	public Sprite emoticonPink;
	public Sprite emoticonNoFood;

	public Sprite circleGreen;
	public Sprite circleOrange;
	public Sprite circleRed;
	public Sprite circlePink;

	public Image fillCircle;
	public Image x2Image;

	public ParticleSystem glowParticleSystem;
	public Animator pulseAnimator;

	[HideInInspector] public Patron patron;

	[HideInInspector] private PulseOnce pulseOnce;

	public bool isFeeding;

	/// <summary>
	/// A multicast delegate that Update invokes on every frame; Start seeds it with EmptyUpdater so
	/// the call in Update does not hit a null delegate.
	/// </summary>
	private Updater updater;

	private Animation pulseAnimation;
	private float pulseAnimLength;

	public Animator animator;

	private bool isBarPulsing = false;
	private float pulseTimeCounter = 0f;

    protected override void Awake()
    {
        base.Awake();
        

    }

    protected override void Start()
    {
        base.Start();

        updater = EmptyUpdater;

		updater += EmptyUpdater;

		pulseAnimation = GetComponent<Animation>();
		// Needs an Animation component with a clip on this object; the clip's length sets how long
		// PulseUpdater keeps the bar pulsing.
		pulseAnimLength = pulseAnimation.clip.length;

        patronSwitchMood.AddListener(OnPatronSwitchMood);
        feedingUpdate.AddListener(OnFeedingUpdate);
        feedingStarted.AddListener(OnFeedingStarted);
        feedingEnded.AddListener(OnFeedingEnded);
        teleportationSucceeded.AddListener(OnTeleportationSucceeded);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        patronSwitchMood.RemoveListener(OnPatronSwitchMood);
        feedingUpdate.RemoveListener(OnFeedingUpdate);
        feedingStarted.RemoveListener(OnFeedingStarted);
        feedingEnded.RemoveListener(OnFeedingEnded);
        teleportationSucceeded.RemoveListener(OnTeleportationSucceeded);
    }

    protected override void OnEnable()
	{
	}

	void Update()
	{
		updater();
	}

    Seat getSeatAt(Vector3 position)
    {
        int touchAreaLayerMask = LayerMask.GetMask("TouchAreas");

        RaycastHit2D hit = Physics2D.Raycast(position, Vector2.zero, 100.0f, touchAreaLayerMask);
        if (hit.collider == null)
            return null;

        return hit.collider.gameObject.GetComponent<Seat>();
    }

	public void SetColorBasedOnMoodAndModifiers(PatronConfigData.Mood mood)
	{
		// The pookie power-up overrides mood and forces the pink circle.
		if(Game.game.powerupManager.isPookieActive())
		{
			fillCircle.sprite = circlePink;
		}
		else
		{
			SetColorBasedOnMood(mood);
		}
	}

	public void SetColorBasedOnMood(PatronConfigData.Mood mood)
	{
		switch (mood)
		{
			case PatronConfigData.Mood.CALM:
				fillCircle.sprite = circleGreen;
			break;

			case PatronConfigData.Mood.ANNOYED:
				fillCircle.sprite = circleOrange;
			break;

			case PatronConfigData.Mood.ANGRY:
				fillCircle.sprite = circleRed;
			break;
		}
	}

    void OnPatronSwitchMood(PatronConfigData.Mood newMood, Patron patron)
	{
	    // Reacts only for the patron this bar is assigned to, and only while that patron is
	    // feeding.
	    if (this.patron == patron && patron.isFeeding())
        {
            SetColorBasedOnMoodAndModifiers(newMood);
        }	
	}

    void OnFeedingUpdate(float amount, Patron _patron)
    {
        transform.position = _patron.emoticonIcon.transform.position;

        // The bar follows the patron even while it is inactive, but the fill is set only while the
        // bar's own object is active.
        if (gameObject.activeSelf)
        {
            fillCircle.fillAmount = amount;
        }

    }

    void OnFeedingStarted(Patron patron)
    {
        isFeeding = true;
            fillCircle.fillAmount = 0.0f;
    }

    void OnFeedingEnded(Patron patron, bool feedCycleCompleted)
    {
        isFeeding = false;

		if(feedCycleCompleted)
		{
			isBarPulsing = true;
			animator.SetTrigger("pulse");
			glowParticleSystem.Emit(1);
			glowParticleSystem.startLifetime = glowParticleSystem.startLifetime;
			// Removing before adding keeps a single PulseUpdater in the delegate when another
			// cycle completes mid-pulse, so the pulse timer does not advance twice per frame.
			updater -= PulseUpdater;
			updater += PulseUpdater;
		}

		// An incomplete feed hides the bar at once unless a pulse is still running; in that case
		// PulseUpdater hides it when the pulse ends.
		if(!feedCycleCompleted && !isBarPulsing)
		{
			animator.SetTrigger("idle");
			transform.gameObject.SetActive(false);
		}
		else
		{
			
		}
	
    }

	public void OnAnimFeedBarPulseEnded()
	{

	}

    void OnTeleportationSucceeded(Patron patron, Seat seat)
    {
		transform.position = patron.emoticonIcon.transform.position;
	}

	void PulseUpdater()
	{
		// Each call adds Time.fixedDeltaTime; with a 0.02 s step and a 0.5 s clip, the pulse ends
		// on the 25th call.
		pulseTimeCounter += Time.fixedDeltaTime;
		if (pulseTimeCounter >= pulseAnimLength) 
		{
			updater -= PulseUpdater;
			pulseTimeCounter = 0;

			isBarPulsing = false;

			animator.SetTrigger("idle");

			// If a new feed started during the pulse, the bar stays visible.
			if(!isFeeding)
			{
				transform.gameObject.SetActive(false);
			}
		}
	}

	void EmptyUpdater(){}

	delegate void Updater();
}
