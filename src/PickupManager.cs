/*
 * Spawns mystery boxes on free seats at timed intervals during play. Start subscribes to the level
 * and revive signals, reads intervals and chances from the general config, and picks the pooled
 * prefabs by each ObjectPooler's poolType. Update counts the interval down while not paused. At
 * each expiry it rolls against the drop chance, respects a per-level cap while a campaign
 * promotion is active, then rolls again to choose a premium or plain box. SponMysteryBox places
 * the chosen box on a random seat that holds no pickup and is not the hero's.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupManager : TabTale.GameView {


	float pickupStayTime;
	float pickupBlinkTime;
	float mistBoxSponCounter;
	float sponChance = 30;
	int premiumChance;
	int countMysteryBoxAppearancePerLevel;
	int maxAppearancePerLevel;
	int mysteryBoxFromAppearancePerLevel;
	int mysteryBoxToAppearancePerLevel;
	int mysteryBoxPremiumWeight;
	/// <summary>
	/// Seconds between spawn rolls; Start overwrites the 15 default with the configured value.
	/// </summary>
	float mistBoxSponInterval = 15f;

	ObjectPooler mysteryBoxPool;
	ObjectPooler mysteryBoxPremiumPool;
	ObjectPooler mysteryBoxChrismasPool;
	ObjectPooler mysteryBoxPremiumChrismasPool;
	ObjectPooler currencyPool;

	[Inject]
	public TabTale.GeneralParameterConfigModel generalParameterConfig{ get; set; }
	[Inject]
	public LevelConfigModel levelConfigModel{ get; set; }
	[Inject]
	public PowerupConfigModel powersConfigModel{ get; set; }
	[Inject]
	public FeedingEnded feedingEnd { get; set; }


	[Inject]
	public LevelRestart 		levelRestart 			{ get; set; }
	[Inject]
	public LevelInitialized 	levelInitialized 		{ get; set; }
	[Inject]
	public LevelRetry 			levelRetry 				{ get; set; }
	[Inject]
	public LevelWon 			levelWon 				{ get; set; }
	[Inject]
	public LevelFailed 			levelFailed 			{ get; set; }
	[Inject]
	public ReviveStart			reviveStart				{ get; set; }
	[Inject]
	public ReviveSuccess		reviveSuccess			{ get; set; }
	[Inject]
	public ReviveFailed			reviveFailed			{ get; set; }
	[Inject]
	public ShowEndScreen		showEndScreen			{ get; set; }

	[Inject]
	public GeneralServices generalServices			{ get; set; }


	List<Seat> freeSeats;


	int mbDropChance;
	bool campaignIsActive;
	protected override void Awake () {
		base.Awake();
	}

	/// <summary>
	/// Set while a win, failure, revive or end screen is up; Update then skips spawning, and the
	/// countdown holds.
	/// </summary>
	bool pausedForScreen;
	protected override void Start () {
		base.Start();


		levelWon.AddListener (OnLevelWon);
		levelFailed.AddListener (OnLevelFailed);
		reviveStart.AddListener (OnReviveStart);
		reviveSuccess.AddListener (OnReviveSuccess);
		reviveFailed.AddListener (OnReviveFailed);
		showEndScreen.AddListener (OnShowEndScreen);
		levelInitialized.AddListener (OnLevelInitialized);
		feedingEnd.AddListener (OnFeedEnded);

		pickupStayTime 	                     = generalParameterConfig.GetFloat("pickupStayTime",				0);
		pickupBlinkTime                      = generalParameterConfig.GetFloat("pickupBlinkTime",				0);
		mistBoxSponInterval 				 = generalParameterConfig.GetFloat ("mysteryBoxSponInterval",       0);
		// A failure reading the level config is caught and logged, which leaves sponChance at its
		// default of 30.
		try{
			sponChance = Game.game.levelData.config.powerupChance;
		}catch(System.Exception){
			Debug.LogError("CONFIG PROBLEM");
		}


		freeSeats = new List<Seat>();

		// Pools are told apart by their poolType string; a pooler of any other type is ignored,
		// and a type with no pooler leaves its field null.
		var poolers = transform.GetComponents<ObjectPooler>();

		foreach (var item in poolers) {
			if(item.poolType == "mystery")
				mysteryBoxPool = item;
			else if(item.poolType == "currency")
				currencyPool = item;
			else if(item.poolType == "mysteryPremium")
				mysteryBoxPremiumPool = item;
			else if(item.poolType == "mysteryChristmas")
				mysteryBoxChrismasPool = item;
			else if(item.poolType == "mysteryPremiumChristmas")
				mysteryBoxPremiumChrismasPool = item;
		}


		mysteryBoxPremiumWeight              = generalParameterConfig.GetInt ("mysteryBoxPremiumWeight",          0);
		campaignIsActive 					 = generalServices.IsCampaignPromotionActive(true);
		// The campaign flag is read once here and picks which drop chance applies; SponMysteryBox
		// queries the promotion again on each spawn.
		mbDropChance                         = campaignIsActive ? generalParameterConfig.GetInt ("mysteryBoxCampaignDropChance",     0)
			                                                        : generalParameterConfig.GetInt ("mysteryBoxDropChance",     0);
		mysteryBoxFromAppearancePerLevel	 = generalParameterConfig.GetInt ("mysteryBoxFromAppearancePerLevel",     0);
		// The upper bound gets +1 because integer Random.Range excludes its maximum: a configured
		// 1 to 3 becomes Range(1, 4), giving a cap of 1, 2 or 3 boxes.
		mysteryBoxToAppearancePerLevel       = generalParameterConfig.GetInt ("mysteryBoxToAppearancePerLevel",       0) + 1;
		maxAppearancePerLevel 				 = Random.Range(mysteryBoxFromAppearancePerLevel, mysteryBoxToAppearancePerLevel);
		countMysteryBoxAppearancePerLevel    = 0;
		// The first roll comes one full interval after start.
		mistBoxSponCounter                   = mistBoxSponInterval;
	}

	protected override void OnDestroy(){
		base.OnDestroy();
		levelWon.RemoveListener (OnLevelWon);
		levelFailed.RemoveListener (OnLevelFailed);
		reviveStart.RemoveListener (OnReviveStart);
		reviveSuccess.RemoveListener (OnReviveSuccess);
		reviveFailed.RemoveListener (OnReviveFailed);
		showEndScreen.RemoveListener (OnShowEndScreen);
		levelInitialized.RemoveListener (OnLevelInitialized);
		feedingEnd.RemoveListener (OnFeedEnded);
	}

	void OnLevelInitialized(LevelData lvlData){
		// Each new level restarts the countdown and resumes spawning; the appearance count and cap
		// are set only in Start.
		mistBoxSponCounter = mistBoxSponInterval;
		pausedForScreen = false;
	}

	void OnLevelWon (bool isMasive){
		pausedForScreen = true;
	}
	void OnLevelFailed(Game.LevelEndCause reasonForLevelEnd){
		pausedForScreen = true;
	}
	void OnReviveStart(ModalPopupRevive.ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive){
		pausedForScreen = true;
	}
	void OnReviveSuccess(int additionalTimeRevive){
		pausedForScreen = false;
	}
	void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason){

	}

	void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd){
		pausedForScreen = true;
	}

	void OnFeedEnded(Patron patron, bool isDone){
		if (!isDone)
			return;
	}

	void SponMysteryBox(bool isPremium){
		// The list is reused between calls and rebuilt each time, so it reflects the seats at the
		// moment of spawning.
		freeSeats.Clear();

		foreach (var item in Game.game.allSeats) {
			if(item.pickup == null && item != Game.game.hero.data.seat)
				freeSeats.Add(item);
		}
		// With no free seat there is neither a spawn nor a count.
		if(freeSeats.Count < 1)
			return;

		int roll = Random.Range(0,freeSeats.Count);
		var seat = freeSeats[roll];


		GameObject pickup;
		if(isPremium) {
			// While the promotion is active, the Christmas pools are used instead.
			if(generalServices.IsCampaignPromotionActive(true))
				pickup = mysteryBoxPremiumChrismasPool.GetPooledObject();
			else
				pickup = mysteryBoxPremiumPool.GetPooledObject();
		} else {
			if(generalServices.IsCampaignPromotionActive(true))
				pickup = mysteryBoxChrismasPool.GetPooledObject();
			else
				pickup = mysteryBoxPool.GetPooledObject();
		}

		// An empty pool also skips the spawn, so only boxes actually placed count toward the cap.
		if(pickup == null)
			return;

		countMysteryBoxAppearancePerLevel++;

		Vector3 offset = GameVectorExtensions.GameZOffset(seat.transform.position) - new Vector3(0,0,2);

		pickup.transform.position = seat.transform.position + offset;
		pickup.transform.rotation = transform.rotation;
		pickup.gameObject.SetActive(true);
		PickupPoolObject script = pickup.transform.GetComponent<PickupPoolObject>();
		// pickupType is set to the same string as the poolType of the pool the box came from.
		if(generalServices.IsCampaignPromotionActive(true))
			script.pickupType = isPremium ? "mysteryPremiumChristmas" : "mysteryChristmas";
		else
			script.pickupType = isPremium ? "mysteryPremium" : "mystery";
		// Seat and pickup are linked both ways; PickupPoolObject clears both when the box expires.
		seat.pickup = script;
		script.seat = seat;
	}

	void Update(){
		if(pausedForScreen)
			return;

		// With a 15 s interval, a roll happens about every 15 s of unpaused play; the counter is
		// refilled before the roll, so a roll that spawns nothing still uses up the interval.
		mistBoxSponCounter -= Time.deltaTime;
		if(mistBoxSponCounter < 0){


			mistBoxSponCounter = mistBoxSponInterval;
			int roll = Random.Range(0,100);
			// mbDropChance acts as a percentage: with a chance of 30, a box spawns when the roll
			// is 0 to 29.
			if(roll < mbDropChance){

				// The cap applies only while a campaign is active and both configured bounds are
				// above zero; once it is reached, the roll is dropped for this interval.
				if(campaignIsActive
					&& mysteryBoxFromAppearancePerLevel > 0
					&& mysteryBoxToAppearancePerLevel > 0
					&& countMysteryBoxAppearancePerLevel >= maxAppearancePerLevel)
					return;

				premiumChance = Random.Range(0,100);
				// The premium weight works the same way: a weight of 10 makes about one box in ten
				// premium.
				if(premiumChance < mysteryBoxPremiumWeight) {
					SponMysteryBox(true);
				} else {
					SponMysteryBox(false);
				}
			}
		}
	}
}
