/*
 * Controls a watcher character through its animator: public methods set triggers for warning,
 * watching, distraction, dancing, winning and being caught. StartWatching, isWatching and
 * ResetWatcher first compare layer 0's current state against hashed state names. Awake swaps
 * outfit parts when a campaign promotion is active, and each level initialization resets the
 * watcher to idle.
 */
using UnityEngine;
using TabTale;
using System.Collections.Generic;

public class Watcher : GameView
{
    public WatcherBeam watcherBeam;
    public Animator animator;

    public List<GameObject> christmasAdditionlOutfit;
    public List<GameObject> hiddenPartsOfOutfitDuringChristmas;

    /// <summary>
    /// Compared with shortNameHash, so these must equal the state names in the controller without
    /// any layer prefix.
    /// </summary>
    int idleState = Animator.StringToHash("Idle");
    int watchingState = Animator.StringToHash("Watching");
    int idleToWatchingState = Animator.StringToHash("IdleToWatching");

    [Inject]
    public LevelInitialized levelInitialized { get; set; }

    [Inject]
    public ReviveSuccess reviveSuccess { get; set; }
    
    [Inject]
	public GeneralServices generalServices { get; set; }

	protected override void Awake()
	{
		base.Awake ();

		// Shows the extra outfit pieces and hides the listed parts; when the promotion is
		// inactive, nothing is changed.
		if (generalServices.IsCampaignPromotionActive(true)) 
		{
			for (int j = 0; j < christmasAdditionlOutfit.Count; j++) 
			{
				christmasAdditionlOutfit [j].SetActive (true);
			}
			
			for (int k = 0; k < hiddenPartsOfOutfitDuringChristmas.Count; k++) 
			{
				hiddenPartsOfOutfitDuringChristmas [k].SetActive (false);
			}
		}
	}

	protected override void Start()
	{
		base.Start ();

        levelInitialized.AddListener(OnLevelInitialized);
        reviveSuccess.AddListener(OnReviveSuccess);
	}
	
	protected override void OnDestroy()
	{
        base.OnDestroy();

        levelInitialized.RemoveListener(OnLevelInitialized);
        reviveSuccess.RemoveListener(OnReviveSuccess);
    }

    public void StartWarning()
    {
        animator.SetTrigger("warn");      
    }

    public void EndWarning()
    {
        animator.SetTrigger("watch");
    }

    public void StartWatching()
    {
        DevDebug.Log("WATCH");
        AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
        DevDebug.Log(currentState.ToString());
        // Skips the trigger while already watching or entering watching, so a repeated call does
        // not leave a trigger pending that an animator would consume later.
        if (currentState.shortNameHash != watchingState && currentState.shortNameHash != idleToWatchingState)
            animator.SetTrigger("watch");
    }

    public bool isWatching()
    {
        AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
        // The transition state into watching also counts as watching.
        return currentState.shortNameHash == watchingState || currentState.shortNameHash == idleToWatchingState;
    }

    public void StopWatching()
    {
        DevDebug.Log("STOP WATCHING");
        DevDebug.Log(animator.GetCurrentAnimatorStateInfo(0).ToString());
        animator.SetTrigger("stop watching");
    }

    public void ResetWatcher()
    {
        // Skips the trigger when already idle, so no unconsumed reset trigger stays set.
        if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != idleState)
            animator.SetTrigger("reset");
    }

    public void Distract()
    {
        animator.SetTrigger("distract");
    }

    public void EndDistraction()
    {
        animator.SetTrigger("end distraction");
    }

    public void StartDancing()
    {
        animator.SetTrigger("dance start");
    }

    public void EndDancing()
    {
        animator.SetTrigger("dance end");
    }

    public void StartWinAnimation()
    {
        animator.SetTrigger("win");
    }

    public void StartFailAnimation()
    {
        animator.SetTrigger("caught");
    }

    public void OnLevelInitialized(LevelData levelData)
    {
        // Returns the watcher to idle at the start of every level.
        ResetWatcher();
    }

    private void OnReviveSuccess(int additionalTimeRevive)
    {

    }

    void Update()
    {

    }
}
