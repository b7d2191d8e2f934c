/*
 * Turns each kind of player activity into one dictionary of named values and hands it to the
 * injected IAnalyticsService under a fixed event name. Every public event method follows the same
 * path: it clears the shared eventParams map, fills it from its arguments and from the injected
 * currency, energy, map and progress models, may print the pairs through Debug or DevDebug, and
 * calls LogEvent exactly once. Most methods add a common block of keys: appVersion, coinBalance
 * and cashBalance from the SOFT and HARD currencies, heartBalance, userLevel, userScore, and
 * userXP fixed at 0. The transaction and reward methods also nest dictionaries and one-element
 * dictionary arrays. These nested dictionaries are fields that are cleared and refilled on each
 * call, so every call overwrites the same objects.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TabTale;
using TabTale.Analytics;

/// <summary>
/// Has no constructor logic of its own. Every dependency arrives through the [Inject] properties,
/// so an event method can only run after the injector has filled them. Before that, the first read
/// of currencystate or energySystemService dereferences null.
/// </summary>
public class DeltaDNAEventsService
{
    /// <summary>
    /// Shared map reused by every event method. Each method clears it first so that keys from the
    /// previous event cannot carry into the next, then passes this same instance to LogEvent.
    /// Because the instance is reused, a reference that outlives a call will see the contents
    /// written by the next call.
    /// </summary>
    private IDictionary<string, object> eventParams = new Dictionary<string, object>();

    /// <summary>
    /// Outer reward object for RewardCollectedEvent. It holds rewardName and, under rewardProducts,
    /// the rewardProductsParams map below. Both maps are cleared at the start of each reward call.
    /// </summary>
    Dictionary<string, object> rewardParams = new Dictionary<string, object>();
    /// <summary>
    /// Holds the items array and the virtualCurrencies list of a reward. Each key is present only
    /// when the matching argument to RewardCollectedEvent was non-null.
    /// </summary>
    Dictionary<string, object> rewardProductsParams = new Dictionary<string, object>();

    /// <summary>
    /// One-element array whose slot 0 gets a new dictionary on each item-style transaction. That
    /// dictionary holds a single "item" entry pointing at itemParams, and the array is sent as
    /// productsReceived.items.
    /// </summary>
    Dictionary<string, object>[] itemsParams = new Dictionary<string, object>[1];
    /// <summary>
    /// Amount, name and type of the received item. TransactionEvent, RealMoneyItemTransactionEvenet
    /// and RealMoneyCurrencyPackTransactionEvent clear it and refill it in place.
    /// </summary>
    Dictionary<string, object> itemParams = new Dictionary<string, object>();
    Dictionary<string, object> realCurrencyParams = new Dictionary<string, object>();
    /// <summary>
    /// Received-currency counterpart of itemsParams. Slot 0 is rebuilt on each call and wraps
    /// virtualCurrencieParams under the key virtualCurrency.
    /// </summary>
    Dictionary<string, object>[] virtualCurrenciesParams = new Dictionary<string, object>[1];
    /// <summary>
    /// Amount, mapped name and type of a received virtual currency. RealMoneyTransactionEvent and
    /// RealMoneyCurrencyPackTransactionEvent write it.
    /// </summary>
    Dictionary<string, object> virtualCurrencieParams = new Dictionary<string, object>();

    /// <summary>
    /// Container placed under productsReceived by every transaction method. It is cleared before
    /// each fill, so an items key written by one call cannot sit beside a virtualCurrencies key
    /// written by another, except where a single call sets both.
    /// </summary>
    Dictionary<string, object> productsReceivedParams = new Dictionary<string, object>();
    /// <summary>
    /// Container placed under productsSpent. TransactionEvent fills it with virtualCurrencies and
    /// the real-money methods fill it with realCurrency. Clearing it first means each call sends
    /// exactly one of those two keys.
    /// </summary>
    Dictionary<string, object> productsSpentParams = new Dictionary<string, object>();

    Dictionary<string, object>[] itemsParams2 = new Dictionary<string, object>[1];
    Dictionary<string, object> itemParams2 = new Dictionary<string, object>();

    /// <summary>
    /// Real-money amount and currency symbol for the three real-money transaction methods. It is
    /// cleared and refilled on every call.
    /// </summary>
    Dictionary<string, object> realCurrencyParams2 = new Dictionary<string, object>();
    /// <summary>
    /// One-element wrapper for the currency spent in TransactionEvent. Slot 0 is replaced on each
    /// call, in the same way as itemsParams.
    /// </summary>
    Dictionary<string, object>[] virtualCurrenciesParams2 = new Dictionary<string, object>[1];
    /// <summary>
    /// Amount, mapped name and type of the virtual currency spent in TransactionEvent.
    /// </summary>
    Dictionary<string, object> virtualCurrencieParams2 = new Dictionary<string, object>();

    #region Injections
    /// <summary>
    /// How the injected dependencies are used: analyticsService receives every event, and
    /// currencystate supplies the SOFT and HARD balances. energySystemService supplies the heart
    /// count, mapStateModel supplies userLevel, and progressState supplies the LEVEL_SCORE total.
    /// </summary>
    [Inject]
    public IAnalyticsService analyticsService { get; set; }

    [Inject]
    public CurrencyStateModel currencystate { get; set; }

    [Inject]
    public ProgressStateModel progressState { get; set; }

    [Inject]
    public LevelStateModel levelStateModel { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public EnergySystemService energySystemService { get; set; }
    #endregion

    /// <summary>
    /// Runs once the injected properties are set. It writes the analytics service's Targets value
    /// once for the lifetime of this object and starts eventParams empty. The meaning of 4L is
    /// defined by the service, not here.
    /// </summary>
    [PostConstruct]
    public void Init()
    {
        Debug.LogWarning("INIT DDNA");

        analyticsService.Targets = 4L;

        // Only sets a known starting state. Every event method clears the map again before use, so
        // nothing depends on this call for correctness.
        eventParams.Clear();
    }

    #region EVENTS & PARAMETERS

    /// <summary>
    /// Most values in this event are fixed literals rather than reads of game state. Only
    /// appVersion and the three balances are live. userLevel is always 2 and userXP is 0, unlike
    /// the later events, which read userLevel from mapStateModel.
    /// </summary>
    public void GameStartedEvent()
    {

        eventParams.Clear();

        eventParams["androidRegistrationID"] = "testValue";
        eventParams["appVersion"] = Application.version;
        // Reads .value straight off the GetCurrency result for SOFT, and later for HARD. This
        // relies on both currencies always having an entry, since there is no null fallback like
        // the one used for LEVEL_SCORE.
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        // heartBalance is the energy service's EnergyAmount at the moment of the call. A later
        // change to energy does not update an event already built.
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["dataVersion"] = "testValue";
        eventParams["pushNotificationToken"] = "testValue";
        eventParams["serverVersion"] = "testValue";
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["userLevel"] = 2;
        eventParams["userLocale"] = "testValue";
        eventParams["userScore"] = "testValue";
        eventParams["platform"] = 1985;
        eventParams["userXP"] = 0;

        // This is the only LogEvent call in the class that passes true as the third argument.
        // Every other event method passes false.
        analyticsService.LogEvent("gameStarted", eventParams, true);
    }


    /// <summary>
    /// Reports a mission start with its objective thresholds and the stars already held on that
    /// level. levelObjectivePrimary is stored under levelObjective and initialLevelNumberOfStars
    /// under levelStars. The other arguments keep their meaning under shorter key names.
    /// </summary>
    public void MissionStartedEvent(bool isTutorial, string levelObjectivePrimary, int levelObjectiveStarOne, int levelObjectiveStarTwo, int levelObjectiveStarThree, string missionID, string missionName, int initialLevelNumberOfStars)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["isTutorial"] = isTutorial;
        eventParams["missionID"] = missionID;
        eventParams["missionName"] = missionName;
        eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
        // userLevel is whatever IndexOfLastLevelFinish returns when this runs. It is read again in
        // each event, never cached.
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();
        // userScore falls back to 0 when progressState has no LEVEL_SCORE entry and otherwise uses
        // that entry's value. GetProgress is called twice: once for the null test and once for the
        // read. For example, an entry with value 340 sends 340, and a missing entry sends 0. Every
        // later userScore line uses this same rule.
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value; 
        eventParams["userXP"] = 0;
        eventParams["levelStars"] = initialLevelNumberOfStars;

        // Here the pairs are printed before LogEvent. The failed and completed variants send first
        // and print afterwards.
        DevDebug.Log("<color=yellow> missionStarted DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }
        
        analyticsService.LogEvent("missionStarted", eventParams, false);
    }

    /// <summary>
    /// Reports a failed attempt: coins collected in the run, primary and optional secondary
    /// objective scores, star thresholds, the caller's terminationReason, the number of revives,
    /// and whether a rewarded video was watched. levelStars comes from initialLevelNumberOfStars.
    /// </summary>
    public void MissionFailedEvent(int coinsCollectedInThisRun, bool isTutorial, string levelObjectivePrimary, string missionID, string missionName, int objectiveScoreMealsEaten, bool isThereSecondaryObjective, int scoreSecondaryPeopleAngry, int levelObjectiveStarOne, int levelObjectiveStarTwo, int levelObjectiveStarThree, string terminationReason, int initialLevelNumberOfStars, int numberOfRevivesInThisAttempt, bool watchedRV)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["coinsCollected"] = coinsCollectedInThisRun;
        eventParams["isTutorial"] = isTutorial;
        eventParams["missionID"] = missionID;
        eventParams["missionName"] = missionName;
        eventParams["objectiveScore"] = objectiveScoreMealsEaten;
        // objectiveScoreSecondary is added only when isThereSecondaryObjective is true. With
        // false, the key is absent rather than 0, and scoreSecondaryPeopleAngry is ignored. The
        // completed and abandoned events apply the same rule.
        if (isThereSecondaryObjective) eventParams["objectiveScoreSecondary"] = scoreSecondaryPeopleAngry;
        eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value; 
        eventParams["userXP"] = 0;
        eventParams["terminationReason"] = terminationReason;
        eventParams["levelStars"] = initialLevelNumberOfStars;
        eventParams["revive"] = numberOfRevivesInThisAttempt;
        // watchedRV is sent as its string form, "True" or "False", while isTutorial above stays a
        // bool. The two keys therefore carry different value types in the same event.
        eventParams["rvRevive"] = watchedRV.ToString();

        // The event is sent first and the pairs are printed afterwards. The printed values are
        // those in eventParams at that moment.
        analyticsService.LogEvent("missionFailed", eventParams, false);

        DevDebug.Log("<color=yellow>missionFailed DDNA params =========== </color>");
        foreach(KeyValuePair<string, object> pair in eventParams){
            DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
        }
    }

    /// <summary>
    /// Same key set as MissionFailedEvent, except that terminationReason is missing and
    /// levelStarsWon is added for the current attempt. levelStars still comes from
    /// initialLevelNumberOfStars, so both star counts travel together.
    /// </summary>
    public void MissionCompletedEvent(int coinsCollectedInThisRun, bool isTutorial, string levelObjectivePrimary, string missionID, string missionName, int objectiveScoreMealsEaten, 
        bool isThereSecondaryObjective, int scoreSecondaryPeopleAngry, int levelObjectiveStarOne, int levelObjectiveStarTwo, int levelObjectiveStarThree,
        int levelStarsWon, int initialLevelNumberOfStars, int numberOfRevivesInThisAttempt, bool rvWatchForRevive)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["isTutorial"] = isTutorial;
        eventParams["missionID"] = missionID;
        eventParams["missionName"] = missionName;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value; 
        eventParams["userXP"] = 0;
        // rvWatchForRevive becomes "True" or "False" as a string, matching the rvRevive format of
        // the failed and abandoned events.
        eventParams["rvRevive"] = rvWatchForRevive.ToString();
        eventParams["revive"] = numberOfRevivesInThisAttempt;
        eventParams["objectiveScore"] = objectiveScoreMealsEaten;
        if (isThereSecondaryObjective) eventParams["objectiveScoreSecondary"] = scoreSecondaryPeopleAngry;
        eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
        eventParams["coinsCollected"] = coinsCollectedInThisRun;
        eventParams["levelStarsWon"] = levelStarsWon;
        eventParams["levelStars"] = initialLevelNumberOfStars;

        analyticsService.LogEvent("missionCompleted", eventParams, false);

        DevDebug.Log("<color=yellow>missionCompleted DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }
    }

    /// <summary>
    /// Carries the same objective, revive and termination keys as MissionFailedEvent, but with no
    /// coinsCollected key. The pairs are printed before the event is sent.
    /// </summary>
    public void MissionAbandonedEvent(bool isTutorial, string levelObjectivePrimary, string missionID, string missionName, int objectiveScoreMealsEaten, bool isThereSecondaryObjective, int scoreSecondaryPeopleAngry, int levelObjectiveStarOne, int levelObjectiveStarTwo, int levelObjectiveStarThree, string terminationReason, int initialLevelNumberOfStars, int numberOfRevivesInThisAttempt, bool watchedRV)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["isTutorial"] = isTutorial;
        eventParams["objectiveScore"] = objectiveScoreMealsEaten;
        if (isThereSecondaryObjective) eventParams["objectiveScoreSecondary"] = scoreSecondaryPeopleAngry;
        eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
        eventParams["missionID"] = missionID;
        eventParams["missionName"] = missionName;
        eventParams["revive"] = numberOfRevivesInThisAttempt;
        eventParams["rvRevive"] = watchedRV.ToString();
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["levelStars"] = initialLevelNumberOfStars;
        eventParams["terminationReason"] = terminationReason;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        DevDebug.Log("<color=yellow>missionAbandoned DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }

        analyticsService.LogEvent("missionAbandoned", eventParams, false);
    }

    /// <summary>
    /// Apart from appVersion and the three balances, every value is a fixed literal. userLevel and
    /// userScore are both fixed at 1 here instead of being read from the map and progress models.
    /// </summary>
    public void NewPlayeEvent()
    {
        eventParams.Clear();

        eventParams["acquisitionChannel"] = "testValue";
        eventParams["birthYear"] = 2000;
        eventParams["campaign"] = "testValue";
        eventParams["campaignInstance"] = "testValue";
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["email"] = "testValue";
        eventParams["gender"] = "testValue";
        eventParams["ipAddress"] = "testValue";
        eventParams["referrer"] = "testValue";
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["uniqueTracking"] = "testValue";
        eventParams["userCountry"] = "testValue";
        eventParams["userLevel"] = 1;
        eventParams["userScore"] = 1;
        eventParams["userXP"] = 0;

        analyticsService.LogEvent("newPlayer", eventParams, false);
    }

    /// <summary>
    /// Built like NewPlayeEvent: the device and browser keys hold fixed literals, browserVersion is
    /// the integer 2000, and userLevel and userScore are both fixed at 1.
    /// </summary>
    public void ClientDeviceEvent()
    {
        eventParams.Clear();

        eventParams["browserName"] = "testValue";
        eventParams["browserVersion"] = 2000;
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["deviceName"] = "testValue";
        eventParams["deviceType"] = "testValue";
        eventParams["hardwareVersion"] = "testValue";
        eventParams["manufacturer"] = "testValue";
        eventParams["operatingSystem"] = "testValue";
        eventParams["operatingSystemVersion"] = "testValue";
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["timezoneOffset"] = "testValue";
        eventParams["userLanguage"] = "testValue";
        eventParams["userLevel"] = 1;
        eventParams["userScore"] = 1;
        eventParams["userXP"] = 0;

        analyticsService.LogEvent("clientDevice", eventParams, false);
    }

    /// <summary>
    /// Sends only the common state block under gameEnded. The warning marks when it fires in the
    /// log.
    /// </summary>
    public void GameEndedEvent()
    {
        Debug.LogWarning("END DDNA");

        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        analyticsService.LogEvent("gameEnded", eventParams, false);
    }

    /// <summary>
    /// Records a purchase made with virtual currency. The received item goes under
    /// productsReceived.items and the spent currency under productsSpent.virtualCurrencies, each as
    /// a one-element array of single-key dictionaries. For example, 3 of item "booster" bought for
    /// 50 of "SOFT" gives productsReceived = {items: [{item: {itemAmount: 3, itemName: "booster",
    /// itemType: ...}}]} and productsSpent = {virtualCurrencies: [{virtualCurrency:
    /// {virtualCurrencyAmount: 50, virtualCurrencyName: "COIN", ...}}]}.
    /// </summary>
    public void TransactionEvent(string idItem, int reciveItemAmount, string reciveItemName, string reciveItemType, int spentCurrencyAmount, string spentCurrencyName, string spentCurrencyType, string whatAreWeBuying, string transactionType)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["productID"] = idItem;
        
        // Clearing removes a virtualCurrencies key that RealMoneyTransactionEvent or the
        // currency-pack event may have left in this shared container, so only items is sent here.
        productsReceivedParams.Clear();
        // Slot 0 gets a new dictionary each call because Add below throws ArgumentException when
        // the key already exists. Reusing the previous slot would therefore fail on the second
        // transaction.
        itemsParams[0] = new Dictionary<string, object>();
        // itemParams is reused rather than replaced. Clearing it drops the previous call's values
        // before the three keys are written again.
        itemParams.Clear();
        itemParams["itemAmount"] = reciveItemAmount;
        itemParams["itemName"] = reciveItemName;
        itemParams["itemType"] = reciveItemType;
        itemsParams[0].Add("item", itemParams);
        // The array field itself is stored, so every item transaction places the same array object
        // under productsReceived.items.
        productsReceivedParams["items"] = itemsParams;
        eventParams["productsReceived"] = productsReceivedParams;

        productsSpentParams.Clear();
        // Same reason as slot 0 of itemsParams: a new dictionary lets the Add below succeed on
        // every call.
        virtualCurrenciesParams2[0] = new Dictionary<string, object>();
        virtualCurrencieParams2.Clear();
        virtualCurrencieParams2["virtualCurrencyAmount"] = spentCurrencyAmount;
        // Only the exact string "SOFT" maps to "COIN". Any other value, including "HARD", a
        // different case such as "soft", or null, becomes "CASH".
        virtualCurrencieParams2["virtualCurrencyName"] = spentCurrencyName == "SOFT" ? "COIN" : "CASH";
        virtualCurrencieParams2["virtualCurrencyType"] = spentCurrencyType;
        virtualCurrenciesParams2[0].Add("virtualCurrency", virtualCurrencieParams2);
        productsSpentParams["virtualCurrencies"] = virtualCurrenciesParams2;
        // Only virtualCurrencies is set under productsSpent here, because the container was
        // cleared above. A realCurrency key from an earlier real-money call is therefore gone.
        eventParams["productsSpent"] = productsSpentParams;

        eventParams["transactionName"] = whatAreWeBuying;
        eventParams["transactionType"] = transactionType;
        // The common userLevel, userScore and userXP keys are written after the nested objects.
        // Key order does not affect the values sent.
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

// Repeats the argument values and applies the same SOFT-to-COIN mapping, so the logged name
// matches the name that was sent.
Debug.LogWarning("transaction DDNA params : idItem = "+idItem+" reciveItemAmount = "+reciveItemAmount+" reciveItemName = "+reciveItemName+" reciveItemType = "+reciveItemType+" spentCurrencyAmount = "+spentCurrencyAmount+" spentCurrencyName = "+(spentCurrencyName=="SOFT" ? "COIN":"CASH")+" spentCurrencyType = "+spentCurrencyType+" whatAreWeBuying = "+whatAreWeBuying+" transactionType = "+transactionType);

        analyticsService.LogEvent("transaction", eventParams, false);
    }

    /// <summary>
    /// Records a real-money purchase of an item. The received side is built exactly as in
    /// TransactionEvent, the spent side is a realCurrency object instead of a virtual-currency
    /// array, and store receipt fields are added at the end.
    /// </summary>
    public void RealMoneyItemTransactionEvenet(string idItem, int reciveItemAmount, string reciveItemName, string reciveItemType, int realMoneyAmount, string realMoneyIsoSymbol, string whatAreWeBuying, string transactionType, string transactionReceipt, string transacionId)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["productID"] = idItem;
        
        // Clearing the shared container removes a virtualCurrencies key left by an earlier
        // currency purchase. A new slot-0 dictionary again keeps the Add from meeting an existing
        // key.
        productsReceivedParams.Clear();
        itemsParams[0] = new Dictionary<string, object>();
        itemParams.Clear();
        itemParams["itemAmount"] = reciveItemAmount;
        itemParams["itemName"] = reciveItemName;
        itemParams["itemType"] = reciveItemType;
        itemsParams[0].Add("item", itemParams);
        productsReceivedParams["items"] = itemsParams;
        eventParams["productsReceived"] = productsReceivedParams;

        // productsSpent carries only realCurrency here. Clearing first removes the
        // virtualCurrencies key that a previous TransactionEvent left in the shared map.
        productsSpentParams.Clear();
        realCurrencyParams2.Clear();
        // realMoneyAmount is sent as the int given, with no unit conversion. realMoneyIsoSymbol
        // goes under realCurrencyType.
        realCurrencyParams2["realCurrencyAmount"] = realMoneyAmount;
        realCurrencyParams2["realCurrencyType"] = realMoneyIsoSymbol;
        productsSpentParams["realCurrency"] = realCurrencyParams2;
        eventParams["productsSpent"] = productsSpentParams;

        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["transactionName"] = whatAreWeBuying;
        eventParams["transactionType"] = transactionType;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        // transactionReceipt is sent as given on every platform. Only the server name and the key
        // for transacionId depend on the platform.
        eventParams["transactionReceipt"] = transactionReceipt;
        // Android sends GOOGLE, and any other runtime platform, including the editor and desktop
        // players, takes the APPLE branch. The same transacionId argument goes under
        // transactionReceiptSignature on Android and under transactionID elsewhere, so exactly one
        // of those two keys is present.
        if(Application.platform == RuntimePlatform.Android){
            eventParams["transactionServer"] = "GOOGLE";
            eventParams["transactionReceiptSignature"] = transacionId;
        }else{
            eventParams["transactionServer"] = "APPLE";
            eventParams["transactionID"] = transacionId;
        }

// The warning lists the purchase arguments but not the receipt or the transaction id.
Debug.LogWarning("transaction DDNA params : idItem = "+idItem+" reciveItemAmount = "+reciveItemAmount+" reciveItemName = "+reciveItemName+" reciveItemType = "+reciveItemType+" realMoneyAmount = "+realMoneyAmount+" realMoneyIsoSymbol = "+realMoneyIsoSymbol+" whatAreWeBuying = "+whatAreWeBuying+" transactionType = "+transactionType);

        analyticsService.LogEvent("transaction", eventParams, false);
    }

    /// <summary>
    /// Records a real-money purchase of virtual currency. The received side is
    /// productsReceived.virtualCurrencies instead of items. The spent side and the receipt fields
    /// are built exactly as in RealMoneyItemTransactionEvenet.
    /// </summary>
    public void RealMoneyTransactionEvent(string idItem, int reciveCurrencyAmount, string reciveCurrencyName, string reciveCurrencyType, int realMoneyAmount, string realMoneyIsoSymbol, string whatAreWeBuying, string transactionType, string transactionReceipt, string transacionId)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["productID"] = idItem;
        
        // Clearing removes an items key left by an earlier item transaction, so only
        // virtualCurrencies is sent as the received product here.
        productsReceivedParams.Clear();
        // A new slot-0 dictionary lets the Add of "virtualCurrency" below succeed on repeated
        // calls.
        virtualCurrenciesParams[0] = new Dictionary<string, object>();
        virtualCurrencieParams.Clear();
        virtualCurrencieParams["virtualCurrencyAmount"] = reciveCurrencyAmount;
        // Same SOFT-to-COIN mapping as TransactionEvent, applied to the received currency. Any
        // name other than exactly "SOFT" is sent as CASH.
        virtualCurrencieParams["virtualCurrencyName"] = reciveCurrencyName=="SOFT" ? "COIN":"CASH";
        virtualCurrencieParams["virtualCurrencyType"] = reciveCurrencyType;
        virtualCurrenciesParams[0].Add("virtualCurrency", virtualCurrencieParams);
        productsReceivedParams["virtualCurrencies"] = virtualCurrenciesParams;
        eventParams["productsReceived"] = productsReceivedParams;
        
        // Cleared for the same reason as in RealMoneyItemTransactionEvenet: only realCurrency
        // remains under productsSpent.
        productsSpentParams.Clear();
        realCurrencyParams2.Clear();
        realCurrencyParams2["realCurrencyAmount"] = realMoneyAmount;
        realCurrencyParams2["realCurrencyType"] = realMoneyIsoSymbol;
        productsSpentParams["realCurrency"] = realCurrencyParams2;
        eventParams["productsSpent"] = productsSpentParams;

        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["transactionName"] = whatAreWeBuying;
        eventParams["transactionType"] = transactionType;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        eventParams["transactionReceipt"] = transactionReceipt;
        // Same platform split as RealMoneyItemTransactionEvenet: Android gets GOOGLE with
        // transactionReceiptSignature, and every other platform gets APPLE with transactionID.
        if(Application.platform == RuntimePlatform.Android){
            eventParams["transactionServer"] = "GOOGLE";
            eventParams["transactionReceiptSignature"] = transacionId;
        }else{
            eventParams["transactionServer"] = "APPLE";
            eventParams["transactionID"] = transacionId;
        }

// The logged currency name is mapped the same way as the sent one. The receipt and transaction id
// are left out of the log.
Debug.LogWarning("transaction DDNA params : idItem = "+idItem+" reciveCurrencyAmount = "+reciveCurrencyAmount+" reciveCurrencyName = "+(reciveCurrencyName=="SOFT" ? "COIN":"CASH")+" reciveCurrencyType = "+reciveCurrencyType+" realMoneyAmount = "+realMoneyAmount+" realMoneyIsoSymbol = "+realMoneyIsoSymbol+" whatAreWeBuying = "+whatAreWeBuying+" transactionType = "+transactionType);

        analyticsService.LogEvent("transaction", eventParams, false);
    }

    /// <summary>
    /// Records a real-money pack that grants two currencies. The first is reported as an item under
    /// productsReceived.items, with its name mapped to COIN or CASH. The second goes under
    /// productsReceived.virtualCurrencies. This method takes no receipt or transaction id, so no
    /// transactionServer, transactionReceipt or transaction id key is sent.
    /// </summary>
    public void RealMoneyCurrencyPackTransactionEvent(string idItem, int reciveCurrency0Amount, string reciveCurrency0Name, string reciveCurrency0Type, int reciveCurrency1Amount, string reciveCurrency1Name, string reciveCurrency1Type, int realMoneyAmount, string realMoneyIsoSymbol, string whatAreWeBuying, string transactionType)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["productID"] = idItem;
        
        // The container is cleared once, and then both received keys are set further down.
        productsReceivedParams.Clear();

        itemsParams[0] = new Dictionary<string, object>();
        itemParams.Clear();
        itemParams["itemAmount"] = reciveCurrency0Amount;
        // Even though this entry is sent as an item, its itemName goes through the same
        // SOFT-to-COIN mapping used for currencies.
        itemParams["itemName"] = reciveCurrency0Name=="SOFT" ? "COIN":"CASH";
        itemParams["itemType"] = reciveCurrency0Type;
        itemsParams[0].Add("item", itemParams);
        
        // Same rebuild of slot 0 as in RealMoneyTransactionEvent, so the second currency's Add
        // always succeeds.
        virtualCurrenciesParams[0] = new Dictionary<string, object>();
        virtualCurrencieParams.Clear();
        virtualCurrencieParams["virtualCurrencyAmount"] = reciveCurrency1Amount;
        virtualCurrencieParams["virtualCurrencyName"] = reciveCurrency1Name=="SOFT" ? "COIN":"CASH";
        virtualCurrencieParams["virtualCurrencyType"] = reciveCurrency1Type;
        virtualCurrenciesParams[0].Add("virtualCurrency", virtualCurrencieParams);
        
        // Both keys go into the same cleared container, so this is the one transaction whose
        // productsReceived holds items and virtualCurrencies together.
        productsReceivedParams["items"] = itemsParams;
        productsReceivedParams["virtualCurrencies"] = virtualCurrenciesParams;
        eventParams["productsReceived"] = productsReceivedParams;
        
        // Spent side matches the other real-money methods: a single realCurrency object with the
        // amount and the realMoneyIsoSymbol argument.
        productsSpentParams.Clear();
        realCurrencyParams2.Clear();
        realCurrencyParams2["realCurrencyAmount"] = realMoneyAmount;
        realCurrencyParams2["realCurrencyType"] = realMoneyIsoSymbol;
        productsSpentParams["realCurrency"] = realCurrencyParams2;
        eventParams["productsSpent"] = productsSpentParams;

        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["transactionName"] = whatAreWeBuying;
        eventParams["transactionType"] = transactionType;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

// The log labels the first currency with item names and the second with currency names, matching
// how each is sent.
Debug.LogWarning("transaction DDNA params : idItem = "+idItem+" reciveItemAmount = "+reciveCurrency0Amount+" reciveItemName = "+(reciveCurrency0Name=="SOFT" ? "COIN":"CASH")+" reciveItemType = "+reciveCurrency0Type+" reciveCurrencyAmount = "+reciveCurrency1Amount+" reciveCurrencyName = "+(reciveCurrency1Name=="SOFT" ? "COIN":"CASH")+" reciveCurrencyType = "+reciveCurrency1Type+" realMoneyAmount = "+realMoneyAmount+" realMoneyIsoSymbol = "+realMoneyIsoSymbol+" whatAreWeBuying = "+whatAreWeBuying+" transactionType = "+transactionType);

        analyticsService.LogEvent("transaction", eventParams, false);
    }

    /// <summary>
    /// Passes the four shop arguments through unchanged, along with the common state block. The
    /// pairs are printed before the event is sent.
    /// </summary>
    public void ShopEnteredEvent(string shopID, string shopName, string shopType, string storeEnteredSource)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["shopID"] = shopID;
        eventParams["shopName"] = shopName;
        eventParams["shopType"] = shopType;
        eventParams["storeEnteredSource"] = storeEnteredSource;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

            DevDebug.Log("<color=white>shopEntered DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log(pair.Key+" :: "+pair.Value);
            }

        analyticsService.LogEvent("shopEntered", eventParams, false);
    }
    
    /// <summary>
    /// Builds a nested reward object: reward = {rewardName, rewardProducts = {items?,
    /// virtualCurrencies?}}. Each non-null input array becomes one entry per element.
    /// rewardIsDoubled defaults to false and is sent as a bool under rvDoubleReward.
    /// </summary>
    public void RewardCollectedEvent(string rewardName, TransactionItemData[] items, VirtualCurrencyData[] virtualCurrencies, bool rewardIsDoubled = false)
    {
        eventParams.Clear();
        
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;

        // rewardParams and rewardProductsParams are fields. They are cleared here so that a
        // previous reward's items or currencies cannot carry over when this call passes null for
        // them.
        rewardParams.Clear();
        rewardParams["rewardName"] = rewardName;
        rewardProductsParams.Clear();
        // A null items argument leaves the items key out entirely, while an empty array sends an
        // empty items array.
        if(items != null)
        {
            // The array is sized from items.Length, and counter fills it in input order, so
            // element i of the input becomes entry i of the sent array. For example, two
            // TransactionItemData give [{item: {...first}}, {item: {...second}}].
            Dictionary<string, object>[] thisItemArray = new Dictionary<string, object>[items.Length];
            int counter = 0;
            foreach(TransactionItemData itemData in items)
            {
                Dictionary<string, object> tempParamsObject = new Dictionary<string, object>();
                // This local has the same name as the itemsParams field but is a separate
                // dictionary made fresh on each iteration. Entries therefore do not share one
                // object, unlike the single reused itemParams of the transaction methods.
                Dictionary<string, object> itemsParams = new Dictionary<string, object>(3);
                itemsParams.Add("itemAmount", itemData.itemAmount);
                itemsParams.Add("itemName", itemData.itemName);
                itemsParams.Add("itemType", itemData.itemType);
                tempParamsObject.Add("item", itemsParams);
                thisItemArray[counter] = tempParamsObject;
                counter++;
            }
            rewardProductsParams["items"] = thisItemArray;

            Debug.LogWarning(items.ToString());
        }

        // Currencies are collected in a List rather than an array, so virtualCurrencies is sent as
        // a List while items is sent as an array. A null argument omits the key.
        if(virtualCurrencies != null)
        {
            // A new list is made per call, so the list stored under virtualCurrencies is never
            // shared with an earlier reward event.
            List<Dictionary<string, object>> currencyList = new List<Dictionary<string, object>>();
            foreach(VirtualCurrencyData vCurrencyData in virtualCurrencies)
            {
                Dictionary<string, object> tempParamsObject = new Dictionary<string, object>();
                Dictionary<string, object> virtualCurrencyParams = new Dictionary<string, object>(3);
                virtualCurrencyParams.Add("virtualCurrencyAmount", vCurrencyData.virtualCurrencyAmount);
                virtualCurrencyParams.Add("virtualCurrencyName", vCurrencyData.virtualCurrencyName);
                virtualCurrencyParams.Add("virtualCurrencyType", vCurrencyData.virtualCurrencyType);
                tempParamsObject.Add("virtualCurrency", virtualCurrencyParams);
                currencyList.Add(tempParamsObject);
            }
            rewardProductsParams["virtualCurrencies"] = currencyList;

            Debug.LogWarning(virtualCurrencies.ToString());
        }

        // rewardProductsParams is attached even when both inputs were null. In that case
        // rewardProducts is an empty map rather than a missing key.
        rewardParams["rewardProducts"] = rewardProductsParams;
        eventParams["reward"] = rewardParams;

        // rvDoubleReward stays a bool, unlike the rvRevive keys of the mission events, which are
        // stored as strings.
        eventParams["rvDoubleReward"] = rewardIsDoubled;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        // Builds one multi-line message, with a "key : value" line for each entry produced by
        // string.Format from each value's ToString.
        string logString = "RewardCollectedEvent:";
        foreach(KeyValuePair<string, object> keyVal in eventParams)
        {
            logString += string.Format("\n{0} : {1}", keyVal.Key.ToString(), keyVal.Value.ToString());
        }
        Debug.Log(logString);

        // The event is sent after the whole map, including the nested reward, has been printed.
        analyticsService.LogEvent("rewardCollected", eventParams, false);
    }

    /// <summary>
    /// Sends the action name and the item's id, name and type as given, together with the common
    /// state block.
    /// </summary>
    public void ItemActionedEvent(string whichAction, string itemId, string itemName, string itemType)
    {
        eventParams.Clear();

        eventParams["action"] = whichAction;
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["itemID"] = itemId;
        eventParams["itemName"] = itemName;
        eventParams["itemType"] = itemType;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

Debug.LogWarning("itemActioned DDNA params : whichAction = "+whichAction+" itemId = "+itemId+" itemName = "+itemName+" itemType = "+itemType);

        analyticsService.LogEvent("itemActioned", eventParams, false);
    }

    /// <summary>
    /// Takes no argument and sends only the common state block under rateGameImpression.
    /// </summary>
    public void RateGameImpressionEvent()
    {
        eventParams.Clear();
        
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;
        
Debug.LogWarning("rateGameImpression DDNA ");

        analyticsService.LogEvent("rateGameImpression", eventParams, false);
    }

    /// <summary>
    /// rateStatus is passed through unchanged. Which values it can take is decided by the callers.
    /// </summary>
    public void RateGameEvent(string rateStatus)
    {
        eventParams.Clear();
        
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["rateStatus"] = rateStatus;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

Debug.LogWarning("rateGame DDNA : rateStatus = "+rateStatus);

        analyticsService.LogEvent("rateGame", eventParams, false);
    }

    /// <summary>
    /// UIAction and UIType are fixed to CLICK and BUTTON, so this method describes button clicks
    /// only. Location goes to UILocation, buttonName to UIName, and campaignName is sent under its
    /// own name.
    /// </summary>
    public void UIInteractionEvent(string campaignName, string buttonName, string Location)
    {
        eventParams.Clear();

        eventParams["campaignName"] = campaignName;
        eventParams["UIAction"] = "CLICK";
        eventParams["UILocation"] = Location;
        eventParams["UIName"] = buttonName;
        eventParams["UIType"] = "BUTTON";
        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        string logString = "uiInteraction DDNA: ";
        foreach(KeyValuePair<string, object> keyVal in eventParams)
        {
            // Pairs are joined with no separator between one entry and the next, so the whole map
            // prints as a single line.
            logString += keyVal.Key + ": " + keyVal.Value.ToString();
        }
        Debug.LogWarning(logString);

        analyticsService.LogEvent("uiInteraction", eventParams, false);
    }

    /// <summary>
    /// Every attribution key holds the same fixed literal. None of the balance, level or version
    /// keys is added, and no injected state is read before LogEvent.
    /// </summary>
    public void AppsFlyerAttributionEvent()
    {
        eventParams.Clear();

        eventParams["acquisitionChannel"] = "testValue";
        eventParams["afAttrAdgroupID"] = "testValue";
        eventParams["afAttrAdgroupName"] = "testValue";
        eventParams["afAttrAdID"] = "testValue";
        eventParams["afAttrAdsetID"] = "testValue";
        eventParams["afAttrAdsetName"] = "testValue";
        eventParams["afAttrAgency"] = "testValue";
        eventParams["afAttrCampaign"] = "testValue";
        eventParams["afAttrCampaignID"] = "testValue";
        eventParams["afAttrClickID"] = "testValue";
        eventParams["afAttrClickTime"] = "testValue";
        eventParams["afAttrInstallTime"] = "testValue";
        eventParams["afAttrIsFacebook"] = "testValue";
        eventParams["afAttrMediaSource"] = "testValue";
        eventParams["afAttrMessage"] = "testValue";
        eventParams["afAttrSiteID"] = "testValue";
        eventParams["afAttrStatus"] = "testValue";
        eventParams["afAttrSub1"] = "testValue";
        eventParams["afAttrSub2"] = "testValue";
        eventParams["afAttrSub3"] = "testValue";
        eventParams["afAttrSub4"] = "testValue";
        eventParams["afAttrSub5"] = "testValue";

        analyticsService.LogEvent("appsFlyerAttribution", eventParams, false);
    }

    /// <summary>
    /// Both the level before and the level after the upgrade come from the caller. Nothing here
    /// compares them, so equal or decreasing values are sent unchanged.
    /// </summary>
    public void SkillUpgradedEvent(int currentSkillLevel, int newSkillLevel, string skillID, string skillName)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["currentSkillLevel"] = currentSkillLevel;
        eventParams["newSkillLevel"] = newSkillLevel;
        eventParams["skillID"] = skillID;
        eventParams["skillName"] = skillName;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        DevDebug.Log("<color=white>skillUpgraded DDNA params =========== </color>");
        foreach(KeyValuePair<string, object> pair in eventParams){
            DevDebug.Log(pair.Key+" :: "+pair.Value);
        }

        analyticsService.LogEvent("skillUpgraded", eventParams, false);
    }

    /// <summary>
    /// outOfLivesLevel is optional. With the default 0, or any value of 0 or below, the key is left
    /// out. For example, OutOfLivesOpenedEvent("map") sends no outOfLivesLevel, while passing 12
    /// sends 12. The event name sent is outOfLives.
    /// </summary>
    public void OutOfLivesOpenedEvent(string livesDialogueOrigin, int outOfLivesLevel = 0)
    { 
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["livesDialogueOrigin"] = livesDialogueOrigin;
        if(outOfLivesLevel > 0)eventParams["outOfLivesLevel"] = outOfLivesLevel;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        DevDebug.Log("<color=yellow>OutOfLivesOpenedEvent DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }

        analyticsService.LogEvent("outOfLives", eventParams, false);
    }

    /// <summary>
    /// Takes no argument and sends the common state block under the event name askFriends.
    /// </summary>
    public void AskFriendsOpenedEvent()
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        DevDebug.Log("<color=yellow>AskFriendsOpenedEvent DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }

        analyticsService.LogEvent("askFriends", eventParams, false);
    }

    /// <summary>
    /// numberOfFriendsAsked and selectAll are sent as given. No check ties the count to the
    /// selectAll flag.
    /// </summary>
    public void AskFriendsSendEvent(int numberOfFriendsAsked, bool selectAll)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["numberOfFriendsAsked"] = numberOfFriendsAsked;
        eventParams["selectAll"] = selectAll;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;         

        DevDebug.Log("<color=yellow>AskFriendsSendEvent DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }

        analyticsService.LogEvent("askFriendsSend", eventParams, false);
    }

    /// <summary>
    /// numberOfMessages is sent as given, including 0, under the event name inbox.
    /// </summary>
    public void InboxOpenedEvent(int numberOfMessages)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["numberOfMessages"] = numberOfMessages;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;     

        DevDebug.Log("<color=yellow>InboxOpenedEvent DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }

        analyticsService.LogEvent("inbox", eventParams, false);
    }

    /// <summary>
    /// Common state block only, sent under lifeAccepted. LifeSentEvent builds the same map and
    /// differs only in the event name.
    /// </summary>
    public void LifeAcceptedEvent()
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;        

        DevDebug.Log("<color=yellow>LifeAcceptedEvent DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }

        analyticsService.LogEvent("lifeAccepted", eventParams, false);
    }

    /// <summary>
    /// Same map as LifeAcceptedEvent, sent under lifeSent.
    /// </summary>
    public void LifeSentEvent()
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;        

        DevDebug.Log("<color=yellow>LifeSentEvent DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }

        analyticsService.LogEvent("lifeSent", eventParams, false);
    }

    /// <summary>
    /// Start and completion share the tutorialStep key, so only the event name tells
    /// tutorialStepStarted apart from tutorialStepCompleted.
    /// </summary>
    public void TutorialStepStartEvent(string startStep)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["tutorialStep"] = startStep;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;  
        
Debug.LogWarning("tutorialStepStarted DDNA params : startStep = "+startStep);

        analyticsService.LogEvent("tutorialStepStarted", eventParams, false);
    }

    /// <summary>
    /// Mirror of TutorialStepStartEvent, sent under the event name tutorialStepCompleted.
    /// </summary>
    public void TutorialStepCompleteEvent(string completeStep)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["tutorialStep"] = completeStep;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

Debug.LogWarning("tutorialStepCompleted DDNA params : completeStep = "+completeStep);

        analyticsService.LogEvent("tutorialStepCompleted", eventParams, false);
    }

    /// <summary>
    /// locationsWhereVideoWatched is stored under rvOrigin and sent under the event name rvWatched.
    /// </summary>
    public void RVWatchedEvent(string locationsWhereVideoWatched)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["rvOrigin"] = locationsWhereVideoWatched;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;   

        DevDebug.Log("<color=yellow>RV Watched DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }

        analyticsService.LogEvent("rvWatched", eventParams, false);
    }

    /// <summary>
    /// Reports a finished level. nameOfLevelYouFinish goes under levelUpName,
    /// numberStarsWonInThisAttempt under levelStarsWon, and levelObjectivePrimary under
    /// levelObjective. No mission id, revive or termination keys are sent.
    /// </summary>
    public void LevelUpEvent(int coinsCollectedInThisRun, bool isTutorial, string nameOfLevelYouFinish, string levelObjectivePrimary, int levelObjectiveStarOne, int levelObjectiveStarTwo, int levelObjectiveStarThree, int numberStarsWonInThisAttempt)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount; 
        eventParams["coinsCollected"] = coinsCollectedInThisRun;
        eventParams["isTutorial"] = isTutorial;
        eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne; 
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo; 
        eventParams["levelStarsWon"] = numberStarsWonInThisAttempt;
        eventParams["levelUpName"] = nameOfLevelYouFinish; 
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

Debug.LogWarning("levelUp DDNA params :  coinsCollectedInThisRun: "+coinsCollectedInThisRun+"  levelObjectivePrimary: "+levelObjectivePrimary+"  levelObjectiveSecondary: levelObjectiveSecondary  levelObjectiveStarOne: "+levelObjectiveStarOne+"  levelObjectiveStarTwo: "+levelObjectiveStarTwo+"  levelObjectiveStarThree: "+levelObjectiveStarThree+"  numberStarsWonInThisAttempt: "+numberStarsWonInThisAttempt+"  nameOfLevelYouFinish: "+nameOfLevelYouFinish+"  lengthOfPlayerRun: lengthOfPlayerRun  edgardCollectedInThisRun: edgardCollectedInThisRun");

        analyticsService.LogEvent("levelUp", eventParams, false);
    }

    /// <summary>
    /// Sent under gateLocked with the integer gateID. GateUnlocekdEvent builds the identical map
    /// and differs only in the event name.
    /// </summary>
    public void GateReachedButLockedEvent(int gateID)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["gateID"] = gateID;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

Debug.LogWarning("gateLocked DDNA params : gateID = "+gateID);

        analyticsService.LogEvent("gateLocked", eventParams, false);
    }

    /// <summary>
    /// Same map as GateReachedButLockedEvent, sent under gateUnlocked.
    /// </summary>
    public void GateUnlocekdEvent(int gateID)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["gateID"] = gateID;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;
        
Debug.LogWarning("gateUnlocked DDNA params : gateID = "+gateID);

        analyticsService.LogEvent("gateUnlocked", eventParams, false);
    }

    /// <summary>
    /// Reports the connection state together with the common block, under the event name facebook.
    /// </summary>
    public void FacebookLoginEvent(bool facebookStatusconnected)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        // The bool is sent as its string form, "True" or "False", under facebookStatus.
        eventParams["facebookStatus"] = facebookStatusconnected.ToString();
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;
        
Debug.LogWarning("facebook DDNA params : facebookStatusconnected = "+facebookStatusconnected);

        analyticsService.LogEvent("facebook", eventParams, false);
    }

    /// <summary>
    /// leaderboardName is sent as given under the event name leaderboard. The pairs are printed
    /// before the event is sent.
    /// </summary>
    public void LeaderboardEvent(string leaderboardName)
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["leaderboardName"] = leaderboardName;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;
        

        DevDebug.Log("<color=yellow>LeaderboardEvent DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }

        analyticsService.LogEvent("leaderboard", eventParams, false);
    }

    /// <summary>
    /// Unlike most events, this one sends no appVersion key. The map holds only the balances,
    /// userLevel, userScore and userXP, under the event name achievements.
    /// </summary>
    public void AchievementEvent()
    {
        eventParams.Clear();

        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        analyticsService.LogEvent("achievements", eventParams, false);
    }

    /// <summary>
    /// characterChosen is the only key taken from an argument, and appVersion is not included.
    /// </summary>
    public void InitialCharacterSelectEvent(string whichCharacter)
    {
        eventParams.Clear();

        eventParams["characterChosen"] = whichCharacter;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        analyticsService.LogEvent("initialCharacterSelect", eventParams, false);
    }

    /// <summary>
    /// Sent under the generic event name "event". noEventAvailable is stored exactly as passed,
    /// whereas EventButtonImpression inverts its argument for the same key.
    /// </summary>
    public void TimedGameEvent(bool noEventAvailable)
    {
        eventParams.Clear();

        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;
        // noEventAvailable is added last, after the common block. It stays a bool rather than
        // being converted to a string.
        eventParams["noEventAvailable"] = noEventAvailable;
        
        DevDebug.Log("<color=yellow>TimedGameEvent DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }
        
        analyticsService.LogEvent("event", eventParams, false);
    }

    /// <summary>
    /// Pairs the chosen name with a missionID under eventSignUp. Like TimedGameEvent, it omits
    /// appVersion.
    /// </summary>
    public void EventSignUp(string nameChosen, string missionID)
    {
        eventParams.Clear();

        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;
        eventParams["nameChosen"] = nameChosen;
        eventParams["missionID"] = missionID;

        DevDebug.Log("<color=yellow>EventSignUp DDNA params =========== </color>");
            foreach(KeyValuePair<string, object> pair in eventParams){
                DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
            }
        
        analyticsService.LogEvent("eventSignUp", eventParams, false);
    }

    /// <summary>
    /// Common state block only, sent under parentalGateStart. The pairs are printed without a
    /// header line.
    /// </summary>
    public void ParentalGateStart()
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        foreach(KeyValuePair<string, object> pair in eventParams){
            DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
        }

        analyticsService.LogEvent("parentalGateStart", eventParams, false);
    }

    /// <summary>
    /// userAge is stored under age as given, with no range check, and sent under
    /// parentalGateComplete.
    /// </summary>
    public void ParentalGateComplete(int userAge)
    {
        eventParams.Clear();

        eventParams["age"] = userAge;
        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        foreach(KeyValuePair<string, object> pair in eventParams){
            DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
        }

        analyticsService.LogEvent("parentalGateComplete", eventParams, false);
    }

    /// <summary>
    /// Common state block only, sent as introStart. IntroComplete builds the same map and differs
    /// only in the event name.
    /// </summary>
    public void IntroStart()
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        foreach(KeyValuePair<string, object> pair in eventParams){
            DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
        }

        analyticsService.LogEvent("introStart", eventParams, false);
    }

    /// <summary>
    /// Same map as IntroStart, sent under introComplete.
    /// </summary>
    public void IntroComplete()
    {
        eventParams.Clear();

        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        foreach(KeyValuePair<string, object> pair in eventParams){
            DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
        }

        analyticsService.LogEvent("introComplete", eventParams, false);
    }

    /// <summary>
    /// Sent under eventButtonImpression. For example, haveEvent true sends noEventAvailable false,
    /// which is the value TimedGameEvent would receive directly for the same situation.
    /// </summary>
    public void EventButtonImpression(bool haveEvent)
    {
        eventParams.Clear();

        // The argument is inverted and stored under noEventAvailable.
        eventParams["noEventAvailable"] = !haveEvent;
        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        foreach(KeyValuePair<string, object> pair in eventParams){
            DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
        }

        analyticsService.LogEvent("eventButtonImpression", eventParams, false);
    }

    /// <summary>
    /// startTime and endTime are strings passed through unchanged as campaignStart and campaignEnd,
    /// with no date parsing or ordering check. origin is included here and in SalesPurchaseButton
    /// but not in SalesMapButton.
    /// </summary>
    public void SalesPopUpImpression(string startTime, string endTime, string name, string origin)
    {
        eventParams.Clear();

        eventParams["campaignStart"] = startTime;
        eventParams["campaignEnd"] = endTime;
        eventParams["campaignName"] = name;
        eventParams["origin"] = origin;
        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        foreach(KeyValuePair<string, object> pair in eventParams){
            DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
        }

        analyticsService.LogEvent("salesPopUpImpression", eventParams, false);
    }

    /// <summary>
    /// Same campaign keys as SalesPopUpImpression without origin, sent under salesMapButton.
    /// </summary>
    public void SalesMapButton(string startTime, string endTime, string name)
    {
        eventParams.Clear();

        eventParams["campaignStart"] = startTime;
        eventParams["campaignEnd"] = endTime;
        eventParams["campaignName"] = name;
        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        foreach(KeyValuePair<string, object> pair in eventParams){
            DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
        }

        analyticsService.LogEvent("salesMapButton", eventParams, false);
    }

    /// <summary>
    /// Same keys as SalesPopUpImpression, including origin, sent under salesPurchaseButton.
    /// </summary>
    public void SalesPurchaseButton(string startTime, string endTime, string name, string origin)
    {
        eventParams.Clear();

        eventParams["campaignStart"] = startTime;
        eventParams["campaignEnd"] = endTime;
        eventParams["campaignName"] = name;
        eventParams["origin"] = origin;
        eventParams["appVersion"] = Application.version;
        eventParams["cashBalance"] = currencystate.GetCurrency(Currency.HARD).value;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value;
        eventParams["heartBalance"] = energySystemService.EnergyAmount;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); 
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") == null? 0 : progressState.GetProgress("LEVEL_SCORE").value;
        eventParams["userXP"] = 0;

        foreach(KeyValuePair<string, object> pair in eventParams){
            DevDebug.Log("<color=yellow>"+pair.Key+" :: "+pair.Value+"</color>");
        }

        analyticsService.LogEvent("salesPurchaseButton", eventParams, false);
    }

    #endregion
}
