/*
 * Runs the modal that opens a mystery box and shows its reward across two screens. SetData
 * classifies the box as normal or premium, fills the prize text and icon, applies any collectible
 * unlock and fills the analytics lists. It then dispatches the started signal, whose handler
 * resets the UI and plays the idle animation of the chosen box. The first tap plays the open
 * animation, and the open-finished signal shows the second screen. Two seconds later the buttons
 * grow in through the per-frame updater, and after that the next tap plays the out animation and
 * reports the reward. A rewarded ad can double the reward, and the shown amount then counts up to
 * twice its value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ModalMysteryBoxRewardView : BaseModalView, IBackButtonListener, IModalDataReceiver<MysteryBoxData>
{
    #region Prefab References

    public GameObject firstSreen;
    public GameObject secondSreen;

    public Sprite itemIcon;
    public Text prizeAmount;
    public Text needMoreCollectablesTxt;
    public GameObject rewardIconHolder;
    public List<GameObject> fadeInItems;
    public Animator rewardShowOff;
    public Button PrizesBtnOrange;
    public Text doubleUpButtonText;
    public Text bigTap;
    public Text tapToContinue;

    /// <summary>
    /// Kept from SetData; the double-up path reads its first reward and dispatches the whole object
    /// again.
    /// </summary>
    private MysteryBoxData mbData;

    /// <summary>
    /// These are looked up by child path in ResetState, which reassigns them on every reset.
    /// </summary>
    private GameObject tapSign;
    private GameObject centarPzie;
    private GameObject continueTite;
    private Text descriptionTiteText;
    private GameObject btnGreenDouble;
    private GameObject btnOrangePrize;
    private GameObject descriptionTiteGObj;

    /// <summary>
    /// SelectBox shows one of these four variants, picked by box type and by whether a campaign
    /// promotion is active.
    /// </summary>
    public GameObject normalBox;
    public GameObject premiumBox;
    public GameObject christmasNormalBox;
    public GameObject christmasPremiumBox;

    /// <summary>
    /// Glitter systems found under the first screen in ResetState; MysteryBoxConfigID decides which
    /// one plays or stops.
    /// </summary>
    private ParticleSystem fxStarsNormalBox;
    private ParticleSystem fxStarsPremiumBox;

    #endregion

    #region Injections

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public RewardService rewardService { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public RewardedAdReadySignal rewardedAdReadySignal { get; set; }

    [Inject]
    public RewardedAdResultSignal rewardedAdResultSignal { get; set; }

    [Inject]
    public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }

    [Inject]
    public MysteryBoxIsOpenFinished mysteryBoxIsOpenFinished { get; set; }

    [Inject]
    public ModalMysteryBoxRewardStarted modalMysteryBoxRewardStarted { get; set; }

    [Inject]
    public ModalMysteryBoxPrizeListStarted modalMysteryBoxPrizeListStarted { get; set; }

    [Inject]
    public ModalMysteryBoxRewardInFinished modalMysteryBoxRewardInFinished { get; set; }

    [Inject]
    public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public RewardItemConfigModel rewardItemModel { get; set; }

    [Inject]
    public RewardStateModel rewardStateModel { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public ProgressStateModel progressStateModel { get; set; }

    [Inject]
    public CollectibleConfigModel collectibleConfigModel { get; set; }

    [Inject]
    public RestrictionVerifier restrictionVerifier { get; set; }

    [Inject]
    public CollectGameElementsSignal collectGameElementsSignal { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public UnlockPopupModalStarted unlockPopupModalStarted { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public DoubleUpMysteryBoxSignal doubleUpMysteryBoxSignal { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public PlaySoundInAnimation playSoundInAnimation { get; set; }

    /// <summary>
    /// Checked once per reset for ad readiness; later changes in readiness arrive through
    /// rewardedAdReadySignal.
    /// </summary>
    [Inject]
    public TabTale.Publishing.IRewardedAds iRewaredAds { get; set; }

    [Inject]
    public ModalMysteryBoxPrizeListOutFinished modalMysteryBoxPrizeListOutFinished { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }
    #endregion
    #region Passed data

    /// <summary>
    /// Assumes data.rewards has at least one entry, since every branch reads only rewards[0].
    /// </summary>
    public void SetData(MysteryBoxData data)
    {
        string rewardConfigId = rewardItemModel.GetConfig(data.rewardItemId).rewardConfigId;
        // Only these two config ids give the normal box; every other id gives premium.
        if (rewardConfigId == "MysteryBoxNormal" || rewardConfigId == "MysteryBoxTutorial")
            reciveItemType = MysteryBoxType.NORMAL;
        else
            reciveItemType = MysteryBoxType.PREMIUM;
        mbData = data;
        ItemData itemData;
        ItemConfigData itemConfig;
        AssetData iconImageAsset;
        string assetIconImage = string.Empty;
        string theKey = data.rewards[0].key;
        needMoreCollectablesTxt.text = string.Empty;
        // Per-box flags and analytics lists are cleared here, so nothing from an earlier box
        // carries into this box's doubling or report.
        isDoubled = false;
        isSomethingUnlocked = false;
        virtualCurencyRewardList.Clear();
        transactionItemRewardList.Clear();

        if (data.rewards[0].type == GameElementType.Item)
        {

            itemConfig = itemConfigModel.GetItem(data.rewardItemId);
            // Token rewards get the fixed token image at 666 by 666. Every other item is shown as
            // soft or hard currency, with the suffix chosen by GetItemTypeKey, so a value of 50
            // with SOFT reads as 50 followed by the localized coins suffix.
            if (itemConfig != null && data.rewardItemId.Contains("Token"))
            {
                itemServices.SetImageOnItemHolder(rewardIconHolder, "tom_token");
                rewardIconHolder.transform.FindChild("tom_token").GetComponent<RectTransform>().SetSize(new Vector2(666f, 666f));
                prizeAmount.text = data.rewards[0].value + " " + GameLocalization.Get("mysteryBoxRewardSufixToken");
            }
            else
            {
                iconImageAsset = itemConfigModel.GetAsset(data.rewardItemId, "itemIconImage");
                string imageHolderItemId = (itemConfigModel.GetItemTypeKey(data.rewardItemId) == "SOFT") ? "soft_currency_mystery_box" : "hard_currency_mystery_box";
                itemServices.SetImageOnItemHolder(rewardIconHolder, imageHolderItemId);
                rewardIconHolder.transform.FindChild(imageHolderItemId).GetComponent<RectTransform>().SetSize(new Vector2(666f, 666f));
                sufixStr = " ";
                if (itemConfigModel.GetItemTypeKey(data.rewardItemId) == "SOFT")
                    sufixStr += GameLocalization.Get("mysteryBoxRewardSufixCoins");
                else
                    sufixStr += GameLocalization.Get("mysteryBoxRewardSufixCash");
                
                prizeAmount.text = data.rewards[0].value + sufixStr;
            }
            // Recorded at the base value; CollectDoubleReward replaces this entry with the doubled
            // amount.
            var reportToDNAItem = new TransactionItemData(data.rewards[0].value, data.rewards[0].key, data.rewards[0].type.ToString());
            transactionItemRewardList.Add(reportToDNAItem);
        }
        else if (data.rewards[0].type == GameElementType.State)
        {
            // Collectible rewards set the icon and the count-and-name text, and may also unlock an
            // item.
            this.CheckForItemUnlock(data.rewards);

            var reportToDNAItem = new TransactionItemData(data.rewards[0].value, data.rewards[0].key, data.rewards[0].type.ToString());
            transactionItemRewardList.Add(reportToDNAItem);
        }
        else if (data.rewards[0].type == GameElementType.VirtualCurrency)
        {
            itemServices.SetImageOnItemHolder(rewardIconHolder, "default_reward");
            prizeAmount.text = "Currency";
            // Virtual currency goes to the currency list rather than the item list;
            // ReportToAnalytics sends both lists together.
            var reportToDNACurrency = new VirtualCurrencyData(data.rewards[0].value, data.rewards[0].key, "GRIND");
            virtualCurencyRewardList.Add(reportToDNACurrency);
        }
        // The started handler runs ResetState and picks the box from reciveItemType, so that field
        // must be set before this dispatch.
        modalMysteryBoxRewardStarted.Dispatch();
    }



    #endregion
    private void Translate()
    {
        doubleUpButtonText.text = GameLocalization.Get("mysteryBoxDoubleUpButton");
        bigTap.text = GameLocalization.Get("commonBigTap");
        tapToContinue.text = GameLocalization.Get("commonTapToContinue");
    }
    #region Animations

    #region Opening Animation
    /// <summary>
    /// Per-frame work is chained onto this multicast delegate. Awake adds the empty Idle, so the
    /// delegate is not null when the fade-in and count-up remove themselves, and Update can always
    /// invoke it.
    /// </summary>
    delegate void Updater();
    private Updater updater;
    /// <summary>
    /// Counts frames in which a fade-in item was already at full size.
    /// </summary>
    int fullSizeHits;
    /// <summary>
    /// Scale gained per second by each fade-in item.
    /// </summary>
    float showingSpeed = 10f;
    Animator animator;
    /// <summary>
    /// Stays false until the fade-in ends; OpenBoxAndCloseView uses it to tell the opening tap from
    /// the closing tap.
    /// </summary>
    bool closeAndCollec = false;
    GameObject selectedBox;
    public enum MysteryBoxType { NORMAL, PREMIUM }
    #endregion
    #region Data
    private List<GameElementData> konwMysteryRewardForCollect;

    float countUpAnimDuration = 1f;
    int tempScore;
    int tempDoubleScore;
    float countUpCount;
    /// <summary>
    /// Set by SelectBox and read by the glitter effects and the prize list, so it follows the box
    /// most recently selected.
    /// </summary>
    string MysteryBoxConfigID = "MysteryBoxNormal";
    /// <summary>
    /// Suffix shown during the doubled count-up; only item rewards set it.
    /// </summary>
    string typeOfrevard = string.Empty;
    /// <summary>
    /// Blocks a second doubling; OnAdIsReady reads it together with isSomethingUnlocked.
    /// </summary>
    bool isDoubled;
    bool isSomethingUnlocked;
    private List<VirtualCurrencyData> virtualCurencyRewardList = new List<VirtualCurrencyData>();
    private List<TransactionItemData> transactionItemRewardList = new List<TransactionItemData>();
    string unlockGroupId = string.Empty;
    String sufixStr = " ";
    String rewardTranslatedName = String.Empty;
    /// <summary>
    /// SetData sets this; until the first box arrives it defaults to premium.
    /// </summary>
    MysteryBoxType reciveItemType = MysteryBoxType.PREMIUM;
    #endregion
    #region FRONT END STUFF 
    #region initial UI stuff
    /// <summary>
    /// Idle is added before ResetState runs, so the updater has a target from the first frame.
    /// ResetState also caches the child objects that later code uses.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Translate();
        updater += Idle;
        ResetState();

    }


    protected override void Start()
    {
        base.Start();

    }

    /// <summary>
    /// Listeners exist only while the view is enabled, and OnDisable removes each of them again.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        rewardedAdReadySignal.AddListener(OnAdIsReady);
        modalMysteryBoxRewardStarted.AddListener(OnStartedMysteryBoxReward);
        modalMysteryBoxRewardInFinished.AddListener(OnAnimationInMysteryBoxReward);
        modalMysteryBoxRewardOutFinished.AddListener(OnAnimationOutMysteryBoxReward);
        mysteryBoxIsOpenFinished.AddListener(BoxIsOpenShowReward);
        playSoundInAnimation.AddListener(PlayFX);
        modalMysteryBoxPrizeListOutFinished.AddListener(ReActivePrizeBut);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        rewardedAdReadySignal.RemoveListener(OnAdIsReady);
        modalMysteryBoxRewardStarted.RemoveListener(OnStartedMysteryBoxReward);
        modalMysteryBoxRewardInFinished.RemoveListener(OnAnimationInMysteryBoxReward);
        modalMysteryBoxRewardOutFinished.RemoveListener(OnAnimationOutMysteryBoxReward);
        mysteryBoxIsOpenFinished.RemoveListener(BoxIsOpenShowReward);
        collectGameElementsSignal.RemoveListener(OnDoubleRewardCollected);
        playSoundInAnimation.RemoveListener(PlayFX);
        // This also stops the shake loop and cancels a pending AddingButtonsToZoom, so a disabled
        // view neither keeps the sound playing nor starts the fade-in later.
        soundManager.StopSound(CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main);
        CancelInvoke("AddingButtonsToZoom");
        modalMysteryBoxPrizeListOutFinished.RemoveListener(ReActivePrizeBut);

    }
    #endregion
    #endregion

    #region Update

    /// <summary>
    /// Runs whatever is chained on updater for this frame: Idle always, plus the fade-in or the
    /// count-up while either is running.
    /// </summary>
    void Update()
    {
        updater();
    }

    #endregion
    #region animationLogic
    void ReActivePrizeBut()
    {
    }
    void ReturnRewardImageOnReturnPoint()
    {
        // The image holder depends on the scene: the Map scene uses the map holder, and any other
        // scene uses the level holder.
        if (Application.loadedLevelName == "Map")
            itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(rewardIconHolder);
        else
            itemServices.levelImagesHolder.ReturnImageFromHolderToReturnPoint(rewardIconHolder);
    }
    /// <summary>
    /// Reads only rewards[0]. multi scales the shown count, so a value of 1 with multi 2 reads as
    /// 2X followed by the localized name.
    /// </summary>
    void CheckForItemUnlock(List<GameElementData> rewards, int multi = 1)
    {
        AssetData assetImage;
        string value = string.Empty;
        string groupItemId = rewards[0].key;

        CollectibleConfigData collectableConfigData = collectibleConfigModel.GetConfig(groupItemId);
        // If several properties have the id translatedName, the last one wins. If none does, the
        // field keeps its previous value before it is localized again.
        foreach (var item in collectableConfigData.properties)
        {
            if (item.id == "translatedName")
                rewardTranslatedName = item.value;
        }
        rewardTranslatedName = GameLocalization.Get(rewardTranslatedName);

        prizeAmount.text = rewards[0].value * multi + "X " + rewardTranslatedName;

        List<AssetData> assets = collectibleConfigModel.GetAssets(groupItemId);
        // First throws when no asset has the wanted id, so each collectible config needs a
        // rewardImage asset, or MysteryBoxIconBig for this one key.
        if (groupItemId == "SunglassesTokenCharselection")
            assetImage = assets.First(asset => asset.id == "MysteryBoxIconBig");
        else
            assetImage = assets.First(asset => asset.id == "rewardImage");
        value = assetImage.value;
        itemServices.SetImageOnItemHolder(rewardIconHolder, value);

        // Scans every item for a restriction keyed on this collectible. Each match overwrites
        // needMoreCollectablesTxt, so with several matches the message of the last one shows.
        foreach (var item in itemConfigModel.GetAllItems())
        {
            if (item.restrictions != null && item.restrictions.Count > 0)
            {
                foreach (var restriction in item.restrictions)
                {
                    if (restriction.key == groupItemId)
                    {
                        bool isItemUnlocked = restrictionVerifier.VerifyRestrictions(itemConfigModel.GetRestrictions(item.id));
                        if (isItemUnlocked)
                        {
                            // An unlocked item that is not yet owned is granted here with quantity
                            // 1. Its image replaces the collectible icon, and the unlock is
                            // reported at once, separately from ReportToAnalytics.
                            if (!inventoryStateModel.HasItem(item.id))
                            {
                                inventoryStateModel.IncreaseQuantity(item.id, 1);
                                AssetData assetImageReward = itemConfigModel.GetAsset(item.id, "rewardImage");
                                itemServices.SetImageOnItemHolder(rewardIconHolder, assetImageReward.value);

                                ReturnRewardImageOnReturnPoint();

                                List<ItemGroupConfigData> tempGetGroup = itemGroupConfigModel.GetAllGroups();
                                // break leaves only the inner loop, so if the item sits in several
                                // groups, unlockGroupId ends up as the last such group.
                                foreach (var currentGroup in tempGetGroup)
                                {
                                    foreach (var _i in currentGroup.items)
                                    {
                                        if (_i == item.id)
                                        {
                                            unlockGroupId = currentGroup.id;
                                            break;
                                        }
                                    }
                                }
                                needMoreCollectablesTxt.text = item.name + " " + GameLocalization.Get("mysteryBoxUnlocked");

                                isSomethingUnlocked = true;
                                TransactionItemData reportToDNAItem = new TransactionItemData(1, item.id, unlockGroupId);
                                TransactionItemData[] transactionArr = new TransactionItemData[]
                                {
                                reportToDNAItem
                                };
                                analytics.RewardCollectedEvent("UNLOCKED BY COLLECTIBLES IN MYSTERY BOX", transactionArr, new VirtualCurrencyData[0], false);
                            }
                            else
                            {
                                needMoreCollectablesTxt.text = GameLocalization.Get("mysteryBoxAllreadyUnlocked") + " " + item.name;
                            }
                        }
                        else
                        {
                            // The shortfall uses the item's first restriction, which need not be
                            // the matching one. A threshold of 10 with progress 7 shows 3.
                            int progress = progressStateModel.GetProgress(groupItemId).value;
                            int progressRestriction = item.restrictions[0].value;
                            int needMoreProgress = progressRestriction - progress;

                            needMoreCollectablesTxt.text = string.Format(GameLocalization.Get("mysteryBoxNeedMoreXX"), needMoreProgress) + "\n" + GameLocalization.Get(itemServices.GetPropertyFromItemDataById(item, "title"));
                            Debug.Log("YOU CURRENTLY HAVE " + progress + " / " + progressRestriction + "  " + restriction.key);

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides all four boxes first so that only the chosen one stays active. The idle and open
    /// animation calls both go through here, so the box and the config id are chosen again each
    /// time.
    /// </summary>
    GameObject SelectBox(MysteryBoxType box)
    {
        normalBox.SetActive(false);
        christmasNormalBox.SetActive(false);
        premiumBox.SetActive(false);
        christmasPremiumBox.SetActive(false);
        if (box == MysteryBoxType.NORMAL)
        {
            // A campaign promotion swaps in the themed variant of the same box type; the config id
            // is the same either way.
            if (generalServices.IsCampaignPromotionActive(true))
            {
                selectedBox = christmasNormalBox;
                christmasNormalBox.SetActive(true);
            }
            else
            {
                selectedBox = normalBox;
                normalBox.SetActive(true);
            }
            MysteryBoxConfigID = "MysteryBoxNormal";

        }
        else if (box == MysteryBoxType.PREMIUM)
        {
            if (generalServices.IsCampaignPromotionActive(true))
            {
                selectedBox = christmasPremiumBox;
                christmasPremiumBox.SetActive(true);
            }
            else
            {
                selectedBox = premiumBox;
                premiumBox.SetActive(true);
            }
            MysteryBoxConfigID = "MysteryBoxPremium";
        }
        return selectedBox;
    }

    /// <summary>
    /// ResetIdleBoxAnimation clears this trigger on all four boxes, so a trigger left set on a box
    /// does not carry into the next showing.
    /// </summary>
    void PlayIdleBoxAnimation(GameObject box)
    {
        Animator boxAnimator = null;
        if (boxAnimator == null)
        {
            boxAnimator = box.gameObject.GetComponent<Animator>();
        }
        boxAnimator.SetTrigger("AnimationIn");
    }

    void ResetIdleBoxAnimation()
    {
        Animator boxAnimator = null;
        boxAnimator = normalBox.gameObject.GetComponent<Animator>();
        boxAnimator.ResetTrigger("AnimationIn");
        boxAnimator = premiumBox.gameObject.GetComponent<Animator>();
        boxAnimator.ResetTrigger("AnimationIn");
        boxAnimator = christmasNormalBox.gameObject.GetComponent<Animator>();
        boxAnimator.ResetTrigger("AnimationIn");
        boxAnimator = christmasPremiumBox.gameObject.GetComponent<Animator>();
        boxAnimator.ResetTrigger("AnimationIn");
    }


    /// <summary>
    /// Stops the shake loop started by PlayFX before triggering the open animation.
    /// </summary>
    void PlayOpenBoxAnimation(GameObject box)
    {
        Animator boxAnimator = null;
        if (boxAnimator == null)
        {
            boxAnimator = box.gameObject.GetComponent<Animator>();
        }
        soundManager.StopSound(CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main);
        boxAnimator.SetTrigger("AnimationOut");
    }
    void ResetOpenBoxAnimation()
    {
        Animator boxAnimator = null;
        boxAnimator = normalBox.gameObject.GetComponent<Animator>();
        boxAnimator.ResetTrigger("AnimationOut");
        boxAnimator = premiumBox.gameObject.GetComponent<Animator>();
        boxAnimator.ResetTrigger("AnimationOut");
        boxAnimator = christmasNormalBox.gameObject.GetComponent<Animator>();
        boxAnimator.ResetTrigger("AnimationOut");
        boxAnimator = christmasPremiumBox.gameObject.GetComponent<Animator>();
        boxAnimator.ResetTrigger("AnimationOut");
    }

    /// <summary>
    /// Plays the glitter of the box that MysteryBoxConfigID names; any id other than
    /// MysteryBoxNormal uses the premium system.
    /// </summary>
    void PlayFxAnimation()
    {
        if (MysteryBoxConfigID == "MysteryBoxNormal")
        {
            fxStarsNormalBox.Play();
            fxStarsNormalBox.startLifetime = fxStarsNormalBox.startLifetime;
        }
        else
        {
            fxStarsPremiumBox.Play();
            fxStarsPremiumBox.startLifetime = fxStarsPremiumBox.startLifetime;
        }
    }

    /// <summary>
    /// Stops only the system that matches MysteryBoxConfigID at call time; inside ResetState, that
    /// is still the id of the box selected before.
    /// </summary>
    void ResetFxAnimation()
    {
        if (MysteryBoxConfigID == "MysteryBoxNormal")
        {
            fxStarsNormalBox.Stop();
        }
        else
        {
            fxStarsPremiumBox.Stop();
        }
    }

    #region Animatioooonnnnzzzzz
    /// <summary>
    /// Handler for the started signal. It resets first, so the second screen and buttons are
    /// hidden, then plays this view's AnimationIn and the idle animation of the box picked from
    /// reciveItemType.
    /// </summary>
    void OnStartedMysteryBoxReward()
    {
        ResetState();
        if (animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }
        animator.SetTrigger("AnimationIn");
        PlayIdleBoxAnimation(SelectBox(reciveItemType));
    }

    void OnAnimationInMysteryBoxReward()
    {
    }

    /// <summary>
    /// Handler for the out-finished signal; it returns the reward image to its holder before
    /// closing the modal.
    /// </summary>
    void OnAnimationOutMysteryBoxReward()
    {
        ReturnRewardImageOnReturnPoint();
        gameObject.GetComponent<AppModalView>().Close();
    }
    #endregion



    /// <summary>
    /// Restores the first-screen state: tap enabled, tap hint shown, second screen hidden, and the
    /// prize, double and continue objects scaled to zero for the fade-in. Child objects are found
    /// by fixed path on every call, so renaming them in the prefab makes these lookups fail.
    /// </summary>
    void ResetState()
    {
        closeAndCollec = false;
        fullSizeHits = 0;
        displayTap = GetComponent<Button>();
        displayTap.interactable = true;
        fxStarsNormalBox = firstSreen.transform.FindChild("LaunchboxFishImg/FX-MisteryBoxFix/glitter").gameObject.GetComponent<ParticleSystem>();
        fxStarsPremiumBox = firstSreen.transform.FindChild("LaunchboxSendvicImg/FX-MisteryBoxFix/glitter").gameObject.GetComponent<ParticleSystem>();
        firstSreen.SetActive(true);
        tapSign = firstSreen.transform.FindChild("TAP_text").gameObject;
        tapSign.SetActive(true);

        btnOrangePrize = secondSreen.transform.FindChild("PRIZES_BTN(ORANGE)").gameObject;
        btnOrangePrize.transform.localScale = Vector3.zero;

        btnGreenDouble = secondSreen.transform.FindChild("DOUBLEREWARD_BTN(GREEN)").gameObject;
        btnGreenDouble.SetActive(true);
        btnGreenDouble.transform.localScale = Vector3.zero;
        Button doubleUpButton = btnGreenDouble.GetComponent<Button>();
        // isSomethingUnlocked is set by SetData's unlock check and cleared only by the next
        // SetData, so an unlock keeps the double off for this box.
        if (iRewaredAds.IsAdReady() && networkCheck.HasInternetConnection() && !isSomethingUnlocked)
        {
            doubleUpButton.interactable = true;
        }
        else
        {
            doubleUpButton.interactable = false;
        }

        descriptionTiteGObj = secondSreen.transform.FindChild("MaskImage/THERESTFORITEM").gameObject;
        descriptionTiteText = descriptionTiteGObj.GetComponent<Text>();

        continueTite = secondSreen.transform.FindChild("CONTINUE").gameObject;
        continueTite.transform.localScale = Vector3.zero;
        // Clears the show-off trigger so it only plays once BoxIsOpenShowReward sets it.
        rewardShowOff.ResetTrigger("AnimationIn");


        ResetIdleBoxAnimation();
        ResetOpenBoxAnimation();
        ResetFxAnimation();
        secondSreen.SetActive(false);
    }


    /// <summary>
    /// Grows each item's scale by deltaTime*showingSpeed, about 0.1 s to full size at speed 10.
    /// fullSizeHits counts frames an item was already full, not distinct items, so the loop ends
    /// after fadeInItems.Count such hits.
    /// </summary>
    void FadeInItesOnScreen()
    {
        if (fullSizeHits < fadeInItems.Count)
        {
            foreach (var item in fadeInItems)
            {
                if (item.transform.localScale.x < 1)
                {
                    item.transform.localScale = new Vector3(item.transform.localScale.x + Time.deltaTime * showingSpeed, item.transform.localScale.y + Time.deltaTime * showingSpeed, 1);
                }
                else
                {
                    item.transform.localScale = Vector3.one;
                    fullSizeHits++;
                }

            }
        }
        else
        {
            // When the fade-in is done, it removes itself, enables the tap again and arms
            // closeAndCollec, so the next tap closes the view.
            updater -= FadeInItesOnScreen;
            displayTap.interactable = true;
            closeAndCollec = true;
        }
    }

    /// <summary>
    /// Counts the prize text up from 0 to tempDoubleScore over countUpAnimDuration seconds. With
    /// 200 and 1 second, the text reads 100 plus the suffix at half a second; once dt reaches its
    /// clamped 1, it reads 200 and the method removes itself.
    /// </summary>
    void ScoreDoubleCountVisualDisplay()
    {
        countUpCount += Time.deltaTime;
        float dt = Math.Min(countUpCount / countUpAnimDuration, 1f);
        prizeAmount.text = Math.Floor(dt * tempDoubleScore) + typeOfrevard;

        if (dt == 1)
        {
            updater -= ScoreDoubleCountVisualDisplay;
        }
    }

    /// <summary>
    /// Handler for the open-finished signal. It shows the second screen, plays its show-off
    /// animation and the open sound, and starts the button fade-in after two seconds.
    /// </summary>
    void BoxIsOpenShowReward()
    {
        secondSreen.SetActive(true);
        rewardShowOff.SetTrigger("AnimationIn");
        soundManager.PlaySound(CustomSoundMapping.Map.GiftOpen, SoundLayer.Main, false);
        Invoke("AddingButtonsToZoom", 2f);
    }

    void AddingButtonsToZoom()
    {
        // Removing before adding leaves a single copy on the delegate even if this runs twice.
        updater -= FadeInItesOnScreen;
        updater += FadeInItesOnScreen;
    }

    /// <summary>
    /// Ad readiness shows the double button only while nothing has been doubled or unlocked; a
    /// false value hides the button.
    /// </summary>
    void OnAdIsReady(bool active)
    {
        bool show = active && !isDoubled && !isSomethingUnlocked;
        btnGreenDouble.GetComponent<Button>().interactable = show;
        btnGreenDouble.SetActive(show);
    }

    /// <summary>
    /// Result of the rewarded ad; only a watched ad doubles. Either way the listener removes itself
    /// at the end, so each subscription made by OnDoubleButtonCliced handles one result.
    /// </summary>
    void CollectDoubleReward(bool watch, GameElementData reward)
    {
        if (watch)
        {
            analytics.RVWatchedEvent("MYSTERY BOX MODAL");
            btnGreenDouble.SetActive(false);

            isDoubled = true;
            doubleUpMysteryBoxSignal.Dispatch(mbData);
            if (reward.type == GameElementType.Item)
            {

                // If no branch matches, typeOfrevard keeps its previous value.
                if (itemConfigModel.GetItemTypeKey(mbData.rewards[0].key) == "SOFT")
                {
                    typeOfrevard = " ";
                    typeOfrevard += GameLocalization.Get("mysteryBoxRewardSufixCoins");
                }
                else if (itemConfigModel.GetItemTypeKey(mbData.rewards[0].key) == "HARD")
                {
                    typeOfrevard = " ";
                    typeOfrevard += GameLocalization.Get("mysteryBoxRewardSufixCash");
                }
                else if (mbData.rewardItemId.Contains("Token"))
                {
                    typeOfrevard = " ";
                    typeOfrevard += GameLocalization.Get("mysteryBoxRewardSufixToken");
                }

                // Item rewards count up from 0 to twice the base value, so 50 becomes 100, and the
                // analytics entry is replaced with the doubled amount.
                tempScore = mbData.rewards[0].value;
                tempDoubleScore = tempScore * 2;
                countUpCount = 0f;
                updater -= ScoreDoubleCountVisualDisplay;
                updater += ScoreDoubleCountVisualDisplay;
                transactionItemRewardList.Clear();
                var reportToDNAItem = new TransactionItemData(tempDoubleScore, reward.key, reward.type.ToString());
                transactionItemRewardList.Add(reportToDNAItem);
            }
            if (reward.type == GameElementType.State)
            {
                transactionItemRewardList.Clear();
                var reportToDNAItem = new TransactionItemData(2, reward.key, reward.type.ToString());
                transactionItemRewardList.Add(reportToDNAItem);
                // Collectibles are reported with quantity 2. The shown count uses multi, so a base
                // of 1 shows 2X and a base of 2 also stays at 2X.
                int multi = 2;
                if (mbData.rewards[0].value == 2)
                    multi = 1;
                CheckForItemUnlock(mbData.rewards, multi);
            }
            ReportToAnalytics();
        }
        rewardedAdResultSignal.RemoveListener(CollectDoubleReward);
    }

    /// <summary>
    /// Hides the double button and unsubscribes, so this handles a single collect signal.
    /// </summary>
    void OnDoubleRewardCollected(List<GameElementData> rewards)
    {
        btnGreenDouble.SetActive(false);
        collectGameElementsSignal.RemoveListener(OnDoubleRewardCollected);
    }

    /// <summary>
    /// Stops any running fade-in or count-up before the out animation, so neither keeps writing to
    /// the UI while the view leaves.
    /// </summary>
    void BackAnimation()
    {
        updater -= ScoreDoubleCountVisualDisplay;
        updater -= FadeInItesOnScreen;
        animator.SetTrigger("AnimationOut");
    }

    /// <summary>
    /// Tap and back both come here. Before the fade-in finishes, a call opens the box, selecting it
    /// again; after it finishes, a call closes the view and reports the reward.
    /// </summary>
    void OpenBoxAndCloseView()
    {
        if (closeAndCollec)
        {
            closeAndCollec = false;
            BackAnimation();
            ReportToAnalytics();
        }
        else
        {
            tapSign.SetActive(false);
            PlayFxAnimation();
            PlayOpenBoxAnimation(SelectBox(reciveItemType));
        }
    }

    void Idle() { }



    #endregion

    #region OnTapHandler
    /// <summary>
    /// The view's own Button, fetched in ResetState. Each tap disables it, and only the end of the
    /// fade-in enables it again, which blocks taps while the box opens.
    /// </summary>
    private Button displayTap;

    public void OnDiplayTapClicked()
    {
        displayTap.interactable = false;
        OpenBoxAndCloseView();
    }

    /// <summary>
    /// Without a connection, only the popup shows. Otherwise the result listener is attached before
    /// the request, so the ad result reaches CollectDoubleReward.
    /// </summary>
    public void OnDoubleButtonCliced()
    {
        if (!networkCheck.HasInternetConnection())
        {
            networkCheck.ShowNoConnectionPopup();
        }
        else
        {
            rewardedAdResultSignal.AddListener(CollectDoubleReward);
            requestRewardedAdsSignal.Dispatch(mbData.rewards[0]);
        }
    }
    #endregion
    //	analytics

    void ReportToAnalytics()
    {
        // Sends both reward lists with isDoubled, so the report reflects whatever
        // CollectDoubleReward left in them.
        analytics.RewardCollectedEvent("MYSTERY BOX REWARD", transactionItemRewardList.ToArray(), virtualCurencyRewardList.ToArray(), isDoubled);
    }


    /// <summary>
    /// Opens the prize list modal and sends it MysteryBoxConfigID, so it lists the prizes of the
    /// box being shown.
    /// </summary>
    public void OnPrizesButtonCliced()
    {
        modalityManager.Add(new AppModalHandle("Prefabs/MysteryBox/MysteryBoxPrizeListView", IModalMaskType.Masked), true, true);
        modalMysteryBoxPrizeListStarted.Dispatch(MysteryBoxConfigID);
    }

    #region IBackButtonListener Implementation

    /// <summary>
    /// Handler for the animation sound signal; the loop runs until PlayOpenBoxAnimation or
    /// OnDisable stops it.
    /// </summary>
    void PlayFX()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main, false);
    }

    public void SubscribeToBackButtonEvent()
    {

    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    /// <summary>
    /// Back acts like a tap but does not disable displayTap, and it always returns true.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        OpenBoxAndCloseView();
        return true;
    }
    #endregion

}
#endregion
