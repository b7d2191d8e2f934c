/*
 * Moves Tom across the scene in two signal-driven legs. On TomRunStarted it jumps to a start point
 * and slides to a watcher point, where it dispatches TomDanceStarted. On TomDanceEnded it runs
 * from the watcher point to an end point and sits. At Start it reads the in-use Dances item and
 * hands that item's animation trigger to the TomStateMachine. The listeners added in Start are
 * removed in OnDestroy.
 */
using UnityEngine;
using System.Linq;

public class Tom : TabTale.GameView
{
    [Inject]
    public PowerUpStarted powerUpStarted { get; set; }
    
    [Inject]
    public PowerUpFinished powerUpFinished { get; set; }
    
    [Inject]
    public TomRunStarted tomRunStarted { get; set; }
    
    [Inject]
    public TomDanceStarted tomDanceStarted { get; set; }
    
    [Inject]
    public TomDanceEnded tomDanceEnded { get; set; }
    
    [Inject]
    public TabTale.SoundManager soundManager { get; set; }

	[Inject]
	public TabTale.InventoryStateModel inventoryStateModel { get; set; }
	
	[Inject]
	public TabTale.ItemConfigModel itemConfigModel { get; set; }

	public Animator animator;

    public Transform visuals;

    public Transform tomRun;

	public float runSpeed = 1f;


	//RUN VARS
	private Vector3 startPosition = new Vector3(-10f, 11.7f, 95.08f);
	/// <summary>
	/// All three points share Y and Z, so both legs move only along X: -10 to -2.4 sliding in, then
	/// -2.4 to 10 leaving.
	/// </summary>
	private Vector3 watcherPosition = new Vector3(-2.4f, 11.7f, 95.08f);
	private Vector3 endPosition = new Vector3(10f, 11.7f, 95.08f);
	private float step;
	/// <summary>
	/// 1 means sliding in, -1 means leaving, and 0 means idle. It starts at 0, so Tom does not move
	/// until a signal arrives.
	/// </summary>
	private float direction;

	private Vector3 desiredPosition;

	//DANCE
	private Transform tomDance;
	private string selectedDanceTrigger;
	private string danceTrigger;

	public TomStateMachine tomStateMachine;

  	protected override void Start(){
		base.Start ();

		// Get selected dance
		System.Collections.Generic.List<TabTale.ItemData> itemsInUse = inventoryStateModel.GetItemsInUse ();
		// If several in-use items are in the Dances category, the last one processed sets the
		// trigger.
		foreach (TabTale.ItemData item in itemsInUse) {
		
			TabTale.ItemConfigData itemData = itemConfigModel.GetItem (item.itemConfigId);
			if(itemData.category == "Dances"){
				// The item needs a property with id "anim", holding the trigger name, and an asset
				// with id "visual", holding a child name under visuals. Without both, nothing is
				// assigned and an error is logged.
				TabTale.GenericPropertyData animationTriggerProperty = itemData.properties.FirstOrDefault<TabTale.GenericPropertyData>(x => x.id == "anim");
				TabTale.AssetData animationPrefabNesting = itemData.assets.FirstOrDefault<TabTale.AssetData>(x => x.id == "visual");
				if(animationTriggerProperty != null && animationPrefabNesting != null){
					selectedDanceTrigger = animationTriggerProperty.value;
					tomStateMachine.theDanceTrigger = selectedDanceTrigger;
					tomDance = visuals.Find (animationPrefabNesting.value);
				} else {
					Debug.LogError ("HEY! IT SEAMS THAT DANCE ANIMATION ITEM DOESN'T HAVE ANIMATION TRIGGER OR NAME FOR PREFAB VISUAL PROPERTY. GO CHECK IT IN THE ITEM EDITOR.");
				}

			}
		}

		if (string.IsNullOrEmpty (selectedDanceTrigger)) {
			Debug.LogError(	"HEY! There should be at least a default dance for Tom.");
		}

		tomRunStarted.AddListener(OnRunStart);
		tomDanceEnded.AddListener(OnDanceEnd);
	}

	/// <summary>
	/// The parse ignores case and throws on a name that matches no enum member.
	/// </summary>
	public static T ParseEnum<T>(string value)
	{
	    return (T) System.Enum.Parse(typeof(T), value, true);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy ();
		tomRunStarted.RemoveListener(OnRunStart);
		tomDanceEnded.RemoveListener(OnDanceEnd);
	}
	
	private void OnRunStart()
	{
		// Tom teleports to the start point first, so every run begins at X -10 wherever he was.
		transform.position = startPosition;
		desiredPosition = watcherPosition;
		animator.SetTrigger ("slide_start");
		direction = 1;

		soundManager.PlaySound(CustomSoundMapping.Map.TomAppear, TabTale.SoundLayer.Main, false);
		soundManager.StopSoundLayer (TabTale.SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.MusicPowerupTom, TabTale.SoundLayer.Music, true);
	}

	private void OnDanceEnd()
	{
		desiredPosition = endPosition;
		transform.position = watcherPosition;
		animator.SetTrigger("run");
		direction = -1;
		soundManager.PlaySound(CustomSoundMapping.Map.TomLeave, TabTale.SoundLayer.Main, false);
		soundManager.StopSoundLayer (TabTale.SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, TabTale.SoundLayer.Music, true);
	
	}

	void Update () {
		if (direction != 0) {
			// MoveTowards never overshoots, so the distance reaches exactly 0. At runSpeed 1, the
			// 7.6-unit slide in takes about 7.6 seconds and the 12.4-unit exit about 12.4 seconds.
			step = runSpeed * Time.deltaTime;
			transform.position = Vector3.MoveTowards(transform.position, desiredPosition, step);
			
			if(Vector3.Distance(transform.position,desiredPosition) == 0){
				if(direction == 1){
					tomDanceStarted.Dispatch();
					animator.SetTrigger("slide_stop");
				}
				if(direction == -1){
					animator.SetTrigger("sit");
				}
				// Resetting to 0 makes the arrival actions fire once per leg.
				direction = 0;
			}
		}

	}

}
