/*
 * Builds and runs a scrolling costume picker: costume groups from the item group config are turned
 * into prefab instances laid out in a horizontal scroll content, and the costume nearest the
 * center is shown large with its price or unlock state. The modal-started signal loads content
 * once and then arms a per-frame updater that shows the window. Drag and center signals feed a
 * snapping routine run by the same updater. Buy, switch, group-purchase and Facebook buttons go
 * through the store, inventory and notification popups, and a successful promotion purchase or an
 * ended promotion period removes the promotion entry from the scroll.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TabTale;

public class ModalPopupCharacterSelection : BaseModalView, IBackButtonListener
{
		public ScrollRect scrollView;
		public RectTransform charactersContent;
		public Text title;
		public Text description;
		public Text effectInGame;
		public Text priceStandard;
		public Image priceIconStandard;
		public Text priceDiscount;
		public Image priceIconDiscount;
		public Text oldPrice;
		public GameObject marker;
		public Text markerText;

		public GameObject imageHolder;
		public GameObject promotionImageHolder;
		public GameObject promotionPurchaseButton;
		public GameObject promotionCounter;
		public Text promotionPriceText;

		public GameObject garfieldButtonInactive;
		public GameObject dancesButtonInactive;
		public GameObject garfieldButton;
		public GameObject dancesButton;

		public GameObject garfieldAlert;
		public GameObject dancesAlert;

		public GameObject buyPartStandardBuy;
		public GameObject buyPartStandardBuyWithDiscount;
		public GameObject buyPartFacebook;
		public GameObject buyPartSwitch;
		public GameObject buyPartInUse;
		public GameObject buyPartCollectProgress;

		public Text currentCollectibleCounterText;
		public Image collectiblesFillAmount;
		public GameObject collectiblesTokenImageHolder;

		public Text softCurrency;

		public GameObject[] buyPartLayouts;

		public GameObject contactingStoreOverlay;

		public Transform centerSnapElement;
		public Transform leftScrollLimit;
		public Transform rightScrollLimit;

		/// <summary>
		/// Half-width, in world units, of the snap zone around centerSnapElement; the left and
		/// right limits are derived from it each time the modal starts.
		/// </summary>
		private float snapAreaWidth = 0.05f;
		private float leftSnapAreaLimit;
		private float rightSnapAreaLimit;
		private float elementForSnapPosX;
		/// <summary>
		/// Sum of absolute element positions gathered while the snapped element sits inside the
		/// snap zone; CenterElement stops itself once the sum reaches 2, and DragFinished resets it
		/// to zero.
		/// </summary>
		private float acumalateToUnsubscribeUpdater;

		private Vector3 newPosSnap = Vector3.zero;

		private RectTransform scrollContentSnap;

		private float previusFramePosx;
		private float currentFramePosx;
		private float diffBetweenFrames;
		private float posDiffSnap;

		/// <summary>
		/// Only GARFIELD and DANCES are ever chosen; NONE gets no tab state and no achievements.
		/// </summary>
		public enum CharacterSelectionTabs
		{
				NONE,
				GARFIELD,
				DANCES
		}

		private CharacterSelectionTabs currentTab;

		/// <summary>
		/// Set by a successful social login so that the next modal start refreshes the buy parts of
		/// costumes that need a Facebook connection.
		/// </summary>
		private bool refreshFbConnectItems;

		/// <summary>
		/// Shared by LoadCharacterItem, which sets it from the group category, and FillMainWindow,
		/// which sets it from the item id, so its value reflects whichever of them ran last.
		/// </summary>
		private bool promotionItem;

		/// <summary>
		/// The injected members below must be set before Awake runs, because Awake subscribes to
		/// characterSelectionModalStarted straight away.
		/// </summary>
		[Inject]
		public CharacterSelectionModalStarted characterSelectionModalStarted {
				get;
				set;
		}

		[Inject]
		public CharacterSelectionPopupAnimationInFinished characterSelectionPopupAnimationInFinished {
				get;
				set;
		}

		[Inject]
		public CharacterSelectionPopupAnimationOutFinished characterSelectionPopupAnimationOutFinished {
				get;
				set;
		}

		[Inject]
		public CharacterSelectionShowBig characterSelectionShowBig {
				get;
				set;
		}

		[Inject]
		public ItemGroupConfigModel itemGroupConfigModel {
				get;
				set;
		}

		[Inject]
		public ItemConfigModel itemConfigModel {
				get;
				set;
		}

		[Inject]
		public CurrencyStateModel currencyStateModel {
				get;
				set;
		}

		[Inject]
		public CurrencyStateChanged currencyStateChanged {
				get;
				set;
		}

		[Inject]
		public ItemServices itemServices {
				get;
				set;
		}

		[Inject]
		public GeneralServices generalServices {
				get;
				set;
		}

		[Inject]
		public InventoryStateModel inventoryStateModel {
				get;
				set;
		}

		[Inject]
		public ProgressStateModel progressStateModel {
				get;
				set;
		}

		[Inject]
		public IStoreManager storeManager {
				get;
				set;
		}

		[Inject]
		public IModalityManager modalityManager {
				get;
				set;
		}

		[Inject]
		public BuyNotificationPopupStarted shopNotificationPopupStarted {
				get;
				set;
		}

		[Inject]
		public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished {
				get;
				set;
		}

		[Inject]
		public NetworkCheck networkCheck {
				get;
				set;
		}

		[Inject]
		public ISocialNetworkService facebookService {
				get;
				set;
		}

		[Inject]
		public SocialStateModel socialStateModel {
				get;
				set;
		}

		[Inject]
		public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal {
				get;
				set;
		}

		[Inject]
		public RestrictionVerifier restrictionVerifier {
				get;
				set;
		}

		[Inject]
		public PromptModalStarted promptModalStarted {
				get;
				set;
		}

		[Inject]
		public PromptAnimationOutFinished promptAnimationOutFinished {
				get;
				set;
		}

		[Inject]
		public SoundManager soundManager {
				get;
				set;
		}

		[Inject]
		public ShopModalStarted shopModalStarted {
				get;
				set;
		}

		[Inject]
		public CharacterSelectionOpenedSignal characterSelectionOpenedSignal {
				get;
				set;
		}

		[Inject]
		public CharacterSelectionClosedSignal characterSelectionClosedSignal {
				get;
				set;
		}

		[Inject]
		public CharacterSelectionNewElementInCenter characterSelectionNewElementInCenter {
				get;
				set;
		}

		[Inject]
		public IBillingService billingService {
				get;
				set;
		}

		[Inject]
		public GeneralParameterConfigModel generalParametersConfigModel {
				get;
				set;
		}

		[Inject]
		public DeltaDNAEventsService analytics {
				get;
				set;
		}

		[Inject]
		public ModelSyncCompletedSignal modelSyncCompletedSignal {
				get;
				set;
		}

		[Inject]
		public AchievementManager achievementManager {
				get;
				set;
		}

		[Inject]
		public PromotionPurchasePeriodJustFinished promotionPurchasePeriodJustFinished {
				get;
				set;
		}

		/// <summary>
		/// Filled once, on the first modal start, and sorted ascending; a non-empty list keeps the
		/// scroll content from being built a second time.
		/// </summary>
		private List<ItemGroupConfigData> allGroupConfigDataList = new List<ItemGroupConfigData> ();
		/// <summary>
		/// Keyed by group id; the value is the single item's config for one-item groups or a config
		/// carrying only the group id for multi-item groups. Dictionary.Add throws if a group id is
		/// loaded twice.
		/// </summary>
		private Dictionary<string, ItemConfigData> allCostumes = new Dictionary<string, ItemConfigData> ();
		/// <summary>
		/// Scroll instances keyed by group id; CenterElement reads the entry named by lastInCenter,
		/// and RemoveItemFromCharacterSelectionScreen destroys and removes entries.
		/// </summary>
		private Dictionary<string, GameObject> allCostumesGameObjects = new Dictionary<string, GameObject> ();
		private Dictionary<string, ItemConfigData> allItemsForRefresh = new Dictionary<string, ItemConfigData> ();
		private string currentItemID = string.Empty;
		private string currentGroupItemID = string.Empty;
		private string lastInCenter = string.Empty;

		/// <summary>
		/// Multicast delegate invoked from Update, so per-frame work is switched on and off by
		/// adding and removing methods.
		/// </summary>
		private delegate void Updater ();

		/// <summary>
		/// Subscribing a method here always follows a removal of the same method, because one -=
		/// takes away one copy; without it a method would run twice per frame.
		/// </summary>
		private Updater updater;

		/// <summary>
		/// Subscribed here and removed only in OnDestroy, so unlike the listeners added in OnEnable
		/// this one stays in place while the object is inactive.
		/// </summary>
		protected override void Awake ()
		{
				base.Awake ();

				// Keeps the delegate non-null, so Invoke in Update does not throw when every other
				// method has removed itself.
				updater += Empty;

				characterSelectionModalStarted.AddListener (OnCharacterSelectionModalStarted);
		}

		/// <summary>
		/// The login listener is kept only until the first successful login, and the starting tab
		/// is GARFIELD.
		/// </summary>
		protected override void Start ()
		{
				socialLoginCompletedSignal.AddListener (OnSocialLoginCompletedSignal);

				EnableTab (CharacterSelectionTabs.GARFIELD);

				modelSyncCompletedSignal.AddListener (OnModelSyncCompletedSignal);
		}

		/// <summary>
		/// Runs whatever is subscribed to updater this frame, in subscription order.
		/// </summary>
		private void Update ()
		{
				updater.Invoke ();
		}

		private void Empty ()
		{
		}

		/// <summary>
		/// Reset by Close, so every opening again waits one updater call before the window is
		/// activated.
		/// </summary>
		private bool openCharacterSelection;

		/// <summary>
		/// The first call only sets the flag; the next call dispatches the opened signal, activates
		/// the object and unsubscribes, so activation is delayed by one call.
		/// </summary>
		private void OpenCharacterSelectionInNextFrame ()
		{
				if (openCharacterSelection) {
						//Dispatch signal to disable FB and FreeCointButtons in HEaderUI
						characterSelectionOpenedSignal.Dispatch ();
						gameObject.SetActive (true);
						updater -= OpenCharacterSelectionInNextFrame;	
				} else {
						openCharacterSelection = true;
				}
		}

		/// <summary>
		/// Removes the listeners that live for the whole object lifetime; the promotion-period
		/// listener is also removed in OnDisable.
		/// </summary>
		protected override void OnDestroy ()
		{
				base.OnDestroy ();

				characterSelectionModalStarted.RemoveListener (OnCharacterSelectionModalStarted);

				socialLoginCompletedSignal.RemoveListener (OnSocialLoginCompletedSignal);

				modelSyncCompletedSignal.RemoveListener (OnModelSyncCompletedSignal);

				promotionPurchasePeriodJustFinished.RemoveListener (OnPromotionPeriodJustEnded);
		}

		/// <summary>
		/// Signal listeners that drive the visible window exist only while the object is enabled
		/// and are paired with RemoveCharactersListeners in OnDisable.
		/// </summary>
		protected override void OnEnable ()
		{
				base.OnEnable ();

				AddCharactersListeners ();
		}

		protected override void OnDisable ()
		{
				base.OnDisable ();

				RemoveCharactersListeners ();
		}

		private void AddCharactersListeners ()
		{
				characterSelectionShowBig.AddListener (OnCharacterSelectionShowBig);
				characterSelectionPopupAnimationInFinished.AddListener (OnCharacterSelectionPopupAnimationInFinished);
				characterSelectionPopupAnimationOutFinished.AddListener (OnCharacterSelectionPopupAnimationOutFinished);

				currencyStateChanged.AddListener (OnCurrencyStateChanged);

				buyNotificationPopupAnimationOutFinished.AddListener (OnBuyNotificationPopupAnimationOutFinished);

				promptAnimationOutFinished.AddListener (OnPromptAnimationOutFinished);

				characterSelectionNewElementInCenter.AddListener (OnCharacterSelectionNewElementInCenter);

				promotionPurchasePeriodJustFinished.AddListener (OnPromotionPeriodJustEnded);
		}

		private void RemoveCharactersListeners ()
		{
				characterSelectionShowBig.RemoveListener (OnCharacterSelectionShowBig);
				characterSelectionPopupAnimationInFinished.RemoveListener (OnCharacterSelectionPopupAnimationInFinished);
				characterSelectionPopupAnimationOutFinished.RemoveListener (OnCharacterSelectionPopupAnimationOutFinished);

				currencyStateChanged.RemoveListener (OnCurrencyStateChanged);

				buyNotificationPopupAnimationOutFinished.RemoveListener (OnBuyNotificationPopupAnimationOutFinished);

				promptAnimationOutFinished.RemoveListener (OnPromptAnimationOutFinished);

				characterSelectionNewElementInCenter.RemoveListener (OnCharacterSelectionNewElementInCenter);

				promotionPurchasePeriodJustFinished.RemoveListener (OnPromotionPeriodJustEnded);
		}

		public void SubscribeToBackButtonEvent ()
		{
				//Not used in this System
		}

		public void UnSubscribeFromBackButtonEvent ()
		{
				//Not used in this System
		}

		/// <summary>
		/// Returning true marks the back press as handled after closing the modal.
		/// </summary>
		public bool HandleBackButtonPress ()
		{
				Close ();
				return true;
		}

		/// <summary>
		/// Promotion groups take the asset with id prefabPathCharacterSel and other groups take
		/// prefabPath; if several assets match, the last one in the list wins.
		/// </summary>
		private GameObject InstantiateItemPrefab (ItemGroupConfigData groupData, bool promotionItem = false)
		{
				string prefabPath = string.Empty;
				foreach (AssetData asset in groupData.assets) {

						// Prefab for Scrollable:
						if (promotionItem == false && asset.id == "prefabPath") {
								prefabPath = asset.value;
								// Prefab for On_Center_Element:
						} else if (promotionItem == true && asset.id == "prefabPathCharacterSel") {
								prefabPath = asset.value;
						}
				}

				// With no matching asset id nothing is loaded and null is returned, which
				// LoadCharacterItem logs and skips.
				if (prefabPath == string.Empty) {
						Debug.LogError ("Not possible populate this item because prefabPath is not found!");
						return null;
				}

				// The prefab comes from a Resources path given by the config asset value.
				UnityEngine.Object prefab = Resources.Load (prefabPath);
				return UnityEngine.Object.Instantiate (prefab) as GameObject;
		}

		/// <summary>
		/// Binds item config data to an ItemCharacter and fills its normal and silhouette images
		/// from the imageScroll and imageSilhouette properties.
		/// </summary>
		private GameObject PopulateItem (GameObject item, ItemConfigData data)
		{
				ItemCharacter itemCharachter = item.GetComponent<ItemCharacter> ();
				itemCharachter.itemData = data;

				//Set item image - normal and silhouette
				foreach (GenericPropertyData prop in data.properties) {
						if (prop.id == "imageSilhouette") {
								itemServices.SetImageOnItemHolder (itemCharachter.silhouetteHolder, prop.value);
						}
						if (prop.id == "imageScroll") {
								itemServices.SetImageOnItemHolder (itemCharachter.imageHolder, prop.value);
						}
				}

				//Setup a button for scroll item
				itemCharachter.charachterButton.gameObject.SetActive (true);

				// The GameObject name must be the item id: CalculateNormalizedOffsetForScroll and
				// RemoveItemFromCharacterSelectionScreen look up the in-use costume by child name.
				item.name = data.id;

				return item;
		}

		/// <summary>
		/// Same as PopulateItem but for groups with several items, so the bound data is a new
		/// config that holds only the group id.
		/// </summary>
		private GameObject PopulateGroupItem (GameObject item, ItemGroupConfigData groupData)
		{
				ItemCharacter itemCharachter = item.GetComponent<ItemCharacter> ();

				// The synthetic config has just the group id, so later checks against it work on
				// the group id rather than on any single item.
				ItemConfigData data = new ItemConfigData ();
				data.id = groupData.id;
				itemCharachter.itemData = data;

				//Set item image - normal and silhouette
				foreach (GenericPropertyData prop in groupData.properties) {
						if (prop.id == "imageSilhouette") {
								itemServices.SetImageOnItemHolder (itemCharachter.silhouetteHolder, prop.value);
						}
						if (prop.id == "imageScroll") {
								itemServices.SetImageOnItemHolder (itemCharachter.imageHolder, prop.value);
						}
				}

				//Setup a button for scroll item
				itemCharachter.charachterButton.gameObject.SetActive (true);

				item.name = groupData.id;

				return item;
		}

		/// <summary>
		/// Loads one group into the content: picks the prefab kind from the category, instantiates
		/// it, fills it from one item or from the group, appends it and records costumes.
		/// </summary>
		private void LoadCharacterItem (ItemGroupConfigData groupData, GameObject content)
		{
				//Check the category of groupItem if it is promotion or regular item
				if (groupData.category == "PromotionCostumes") {
						promotionItem = true;
				} else {
						promotionItem = false;
				}

				// Passes the freshly set promotionItem field, so PromotionCostumes groups use the
				// character-selection prefab.
				GameObject peaceOfCharacterItem = InstantiateItemPrefab (groupData, promotionItem);

				if (peaceOfCharacterItem == null) {
						Debug.LogError (groupData.category + " item is not instantiate successful! itemID = " + groupData.id);
						return;
				}

				GameObject populatedItem = null;
				ItemConfigData data = null;
				// A one-item group is shown as that item, with the loop body running exactly once.
				if (groupData.items.Count == 1) {
						foreach (string itemId in groupData.items) {
								//Populate the item by ID - (image on collectible, restictions, costs etc)
								data = itemConfigModel.GetItem (itemId);
								peaceOfCharacterItem.GetComponent<ItemCharacter> ().groupID = groupData.id;

								populatedItem = PopulateItem (peaceOfCharacterItem, data);
						}
				} else if (groupData.items.Count > 1) {
						// A multi-item group is shown as the group itself, with a config carrying
						// only the group id.
						data = new ItemConfigData ();
						data.id = groupData.id;
						peaceOfCharacterItem.GetComponent<ItemCharacter> ().groupID = groupData.id;

						populatedItem = PopulateGroupItem (peaceOfCharacterItem, groupData);
				} else {
						Debug.LogError ("No items in editor for this group item! groupItemID = " + groupData.id);
				}

				// A group with no items leaves populatedItem null and is logged here, and is
				// neither added nor recorded.
				if (populatedItem != null) {
						AddToContent (populatedItem, content);
						// Only Costumes and PromotionCostumes are recorded for tab, switch and
						// centering logic; other categories are only added to the scroll.
						if (groupData.category == "Costumes" || groupData.category == "PromotionCostumes") {
								allCostumes.Add (groupData.id, data);
								allCostumesGameObjects.Add (groupData.id, populatedItem);
						}
				} else {
						Debug.LogError (groupData.category + " item not populated successful! itemID = " + groupData.id);
				}

		}

		/// <summary>
		/// Appends an item to the right of the current last child and widens the content. Example
		/// with 200-wide items: the first goes to x 350 and content width becomes 350+200+350=900;
		/// the second goes to 350+200+150=700 and width becomes 700+200+350=1250.
		/// </summary>
		private void AddToContent (GameObject item, GameObject scrollContent)
		{
				float contentStartOffsetX = 350f;
				float charItemOffsetX = 150f;

				float lastItemPositionX = 0f;
				int AllCharItems = scrollContent.transform.childCount;

				// Read before reparenting, so the last child here is the previous item, not the
				// new one.
				if (AllCharItems > 0) {
						Transform lastChild = scrollContent.transform.GetChild (scrollContent.transform.childCount - 1);
						lastItemPositionX = lastChild.localPosition.x;
				}

				// Scale and position are reset after reparenting so the offset below is applied
				// from the content origin.
				item.transform.parent = scrollContent.transform;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = Vector3.zero;

				float charachterItemWidth = item.GetComponent<RectTransform> ().GetWidth ();
				// Uses the absolute value of the previous item's x, so the layout assumes items
				// are placed at non-negative x.
				float moveChildXAt = AllCharItems > 0 ? Mathf.Abs (lastItemPositionX) + charachterItemWidth + charItemOffsetX : contentStartOffsetX;
				Vector3 charadterItemPosition = item.transform.localPosition;
				charadterItemPosition.x += moveChildXAt;
				item.transform.localPosition = charadterItemPosition;

				// After reparenting the new item is the last child, so this is its own x.
				lastItemPositionX = scrollContent.transform.GetChild (scrollContent.transform.childCount - 1).localPosition.x;
				// The trailing 350 mirrors the leading offset so the last item can scroll to the
				// middle.
				float totalPreviewWidth = lastItemPositionX + charachterItemWidth + contentStartOffsetX;
				scrollContent.GetComponent<RectTransform> ().SetWidth (totalPreviewWidth);
		}

		/// <summary>
		/// Loads every group of the given category in the order of allGroupConfigDataList, which
		/// sets their left-to-right order in the scroll.
		/// </summary>
		private void LoadByCategory (GameObject scrollContent, string categoryName)
		{
				foreach (ItemGroupConfigData groupData in allGroupConfigDataList) {
						if (groupData.category == categoryName) {
								LoadCharacterItem (groupData, scrollContent);
						}
				}
		}

		/// <summary>
		/// Switches tab buttons, shows the character content only on the GARFIELD tab, re-shows
		/// each costume currently in use and scrolls to it.
		/// </summary>
		private void EnableTab (CharacterSelectionTabs tab)
		{
				currentTab = tab;
				scrollView.content = charactersContent;
				// The content is hidden on the DANCES tab while still being set as the scroll
				// content.
				charactersContent.gameObject.SetActive (tab == CharacterSelectionTabs.GARFIELD);
				garfieldButtonInactive.SetActive (tab == CharacterSelectionTabs.GARFIELD);
				garfieldButton.SetActive (tab != CharacterSelectionTabs.GARFIELD);
				dancesButtonInactive.SetActive (tab == CharacterSelectionTabs.DANCES);
				dancesButton.SetActive (tab != CharacterSelectionTabs.DANCES);

				// Each in-use costume triggers a show-big dispatch, which fills the main window
				// and starts centering; the lookup uses item id for one-item groups and group id
				// for multi-item groups.
				foreach (var element in allCostumes) {
						if (inventoryStateModel.ItemInUse (element.Value.id)) {
				
								characterSelectionShowBig.Dispatch (element.Value, element.Key);
						}
				}

				// scroll to current costume
				scrollView.normalizedPosition = CalculateNormalizedOffsetForScroll ();
		}

		/// <summary>
		/// Sets icon and text from the cost list; when both SOFT and HARD costs exist the last one
		/// in the list wins. N0 adds group separators and no decimals, so 1500 shows as 1,500 in a
		/// culture using commas.
		/// </summary>
		private void SetCurrency (ItemConfigData itemData, Image priceIcon, Text priceText, int oldPrice)
		{
				foreach (GameElementData itemCost in itemData.costs) {
						if (itemCost.key == "SOFT") {
								priceIcon.sprite = itemServices.mapImagesHolder.softCurrencyImage;
								priceText.text = string.Format ("{0:N0}", itemCost.value);
						} else if (itemCost.key == "HARD") {
								priceIcon.sprite = itemServices.mapImagesHolder.hardCurrencyImage;
								priceText.text = string.Format ("{0:N0}", itemCost.value);
						}
				}

				// The old price label is written only when a positive old price was parsed;
				// otherwise it keeps its earlier text.
				if (oldPrice > 0) {
						this.oldPrice.text = string.Format ("{0:N0}", oldPrice);
				}
		}

		/// <summary>
		/// Hides every buy layout, then shows one state, checked in this order: owned and in use,
		/// owned but not in use, priced, in-app purchase, and restricted, the last split into
		/// verified, collectible progress and Facebook.
		/// </summary>
		private void SetBuyPart (ItemConfigData itemData, string groupID = "")
		{
				foreach (GameObject buyAreaItem in buyPartLayouts) {
						buyAreaItem.SetActive (false);
				}

				//check if item has buy parts:
				if (inventoryStateModel.HasItem (itemData.id) && inventoryStateModel.ItemInUse (itemData.id)) {
						buyPartInUse.SetActive (false);
				} else if (inventoryStateModel.HasItem (itemData.id) && inventoryStateModel.ItemInUse (itemData.id) == false) {
						buyPartSwitch.SetActive (true);
				} else if (itemData.costs.Count > 0) {
						// OldPrice stays 0 when the property is missing or does not parse, which
						// selects the standard price layout.
						int oldPrice = 0;
						foreach (GenericPropertyData prop in itemData.properties) {
								if (prop.id == "OldPrice") {
										int.TryParse (prop.value, out oldPrice);						
								}
						}

						if (oldPrice > 0) {
								buyPartStandardBuyWithDiscount.SetActive (true);
								SetCurrency (itemData, priceIconDiscount, priceDiscount, oldPrice);
						} else {
								buyPartStandardBuy.SetActive (true);
								SetCurrency (itemData, priceIconStandard, priceStandard, oldPrice);
						}
				} else if (itemData.iapConfigId != string.Empty) {
						//For promotion item
						promotionPurchaseButton.SetActive (true);
						promotionCounter.SetActive (true);
						//Show LocalPrice:
						promotionPriceText.text = billingService.GetLocalizedPriceString (itemData.iapConfigId);
						promotionPurchaseButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
						promotionPurchaseButton.GetComponent<Button> ().onClick.AddListener (() => {
								this.OnclickHandlerBuyAllCostumes (groupID);
						});
				} else if (itemData.restrictions.Count > 0) {
						// Restrictions that already pass are treated like owned items and offer
						// the switch button.
						if (restrictionVerifier.VerifyRestrictions (itemConfigModel.GetRestrictions (itemData.id))) {
								buyPartSwitch.SetActive (true);
						} else if (itemServices.HasFbConnectedRestriction (itemData) == false) {
								//Collectibels count how mach need to unlock
								int requiredValue = itemData.restrictions [0].value;
								//Collectibels count from current user game progress
								int currentValue = 0;
								// Only the first restriction is used; progress missing for its key
								// counts as 0.
								GameElementData gd = progressStateModel.GetProgress (itemData.restrictions [0].key);
								if (null != gd) {
										currentValue = gd.value;
								}

								// When the player already has enough collectibles but the
								// restriction still fails, no buy layout is shown.
								if (currentValue < requiredValue) {
										buyPartCollectProgress.SetActive (true);

										//General checking if collectible item has icon image
										string collectibleImage = itemServices.GetCollectibleRewardImage (itemData.restrictions [0].key);

										//*Remove collectibel token image if have
										if (collectiblesTokenImageHolder.transform.childCount > 0) {
												itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint (collectiblesTokenImageHolder);
										}

										if (collectibleImage != string.Empty) {
												//Set collectibel image  
												string collectibleRestrictionImageName = collectibleImage + itemServices.GetPropertyFromItemDataById (itemData, "tokenCollectibleSuffix");
												itemServices.SetImageOnItemHolder (collectiblesTokenImageHolder, collectibleRestrictionImageName);
										}

										//Set how much collectibles are done. (e.g - 5/10)
										float fillAmount = (float)currentValue / (float)requiredValue;
										// Example: 5 collected of 10 required gives fill 0.5 and
										// the label 5/10.
										collectiblesFillAmount.fillAmount = fillAmount;
										currentCollectibleCounterText.text = currentValue.ToString () + "/" + requiredValue.ToString ();

								}
						} else {
								// PlayerPrefs.GetInt returns 0 for a missing key, so a missing
								// value takes the disabled branch and replaces the effect text.
								if (PlayerPrefs.GetInt ("isSocialNetworkAllowed") == 1) {
										buyPartFacebook.SetActive (true);
								} else {
										buyPartFacebook.SetActive (false);
										effectInGame.text = "Facebook is disabled for your age.";
								}
						}
				}
		}

		/// <summary>
		/// Fills the large detail view for the given item, then delegates the buy area to
		/// SetBuyPart.
		/// </summary>
		private void FillMainWindow (ItemConfigData itemData, string groupID)
		{
				//Set spot light in all items
				GameObject content = charactersContent.gameObject;
				// The spotlight is turned on only for scroll items whose bound id equals the shown
				// id; children without ItemCharacter are skipped.
				foreach (Transform item in content.transform.GetChildren()) {
						ItemCharacter charItem = item.GetComponent<ItemCharacter> ();
						if (charItem != null) {
								charItem.spotLight.gameObject.SetActive (charItem.itemData.id == itemData.id);
						}
				}

				// Any item id containing Promotion routes the big image to the promotion holder.
				promotionItem = itemData.id.Contains ("Promotion");

				string effect = string.Empty;
				foreach (GenericPropertyData prop in itemData.properties) {
						if (prop.id == "title") {
								title.text = GameLocalization.Get (prop.value);
						}
						if (prop.id == "description") {
								description.text = GameLocalization.Get (prop.value);
						}
						if (prop.id == "effectInGame") {
								effect = GameLocalization.Get (prop.value);
						}
						if (prop.id == "imageBig") {
								// Both holders are emptied first so only one big image is visible,
								// whichever holder was used before.
								itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint (imageHolder);
								itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint (promotionImageHolder);
								itemServices.SetImageOnItemHolder ((promotionItem ? promotionImageHolder : imageHolder), prop.value);
						}
				}

				// The effect line is hidden when no effectInGame property exists, but SetBuyPart
				// may still write text into it.
				if (effect != string.Empty) {
						effectInGame.gameObject.SetActive (true);
						effectInGame.text = effect;
				} else {
						effectInGame.gameObject.SetActive (false);
				}

				SetBuyPart (itemData, groupID);
		}

		/// <summary>
		/// Only soft currency is displayed; hard currency is read here but not shown.
		/// </summary>
		private void ChangeCurrencyText ()
		{
				int curSoftCurrency = currencyStateModel.GetCurrency (TabTale.Currency.SOFT).value;
				int curHardCurrency = currencyStateModel.GetCurrency (TabTale.Currency.HARD).value;
				// The 0,0 format pads small values to two digits, so values below 1000 use
				// ToString; example 12345 shows as 12,345 and 7 shows as 7 rather than 07.
				softCurrency.text = curSoftCurrency >= 1000 ? string.Format ("{0:0,0}", curSoftCurrency) : curSoftCurrency.ToString ();
		}

		/// <summary>
		/// True only when the service is logged in and the stored social state holds the same
		/// Facebook id as the service's user.
		/// </summary>
		private bool IsLoggedInAndVerified ()
		{
				return (facebookService.IsLoggedIn && socialStateModel.GetState ().facebookId == facebookService.UserId);
		}

		/// <summary>
		/// The insufficient-currency type is the first cost key of the item and stays empty when no
		/// item id is passed, as for group purchases.
		/// </summary>
		private void ShowNotificationPopup (BuyItemResultCode resultCode, string groupID, string itemID = "")
		{
				string insufficientCurrencyType = string.Empty;
				if (itemID != string.Empty) {
						ItemConfigData it = itemConfigModel.GetItem (itemID);
						if (it.costs.Count > 0) {
								insufficientCurrencyType = it.costs [0].key;
						}
				}

				// show shop notification modal
				modalityManager.Add (new AppModalHandle ("Prefabs/Popup/Map/ShopNotificationPopup", IModalMaskType.Masked), true, true);
				// Dispatched after the popup is added to the modality manager, with the group id
				// and currency type carried along to the popup.
				shopNotificationPopupStarted.Dispatch (resultCode, groupID, insufficientCurrencyType);
		}

		/// <summary>
		/// Finds the first child whose name is an in-use item and returns its horizontal normalized
		/// position, also lighting its spotlight. The offset equals (i+1)/count: with 5 items and
		/// i=1 it is 0.4, and with 10 items and i=0 it is 0.1, which is clamped to 0.
		/// </summary>
		private Vector2 CalculateNormalizedOffsetForScroll ()
		{
				//SearIng for item in use:
				if (charactersContent != null) {
						int countTotalItems = charactersContent.childCount;
						for (int i = 0; i < countTotalItems; i++) {
								//Get gameobject with item name, and ask if this Item in use
								if (inventoryStateModel.ItemInUse (charactersContent.GetChild (i).gameObject.name)) {
										float contentWidth = charactersContent.GetWidth ();
										float initPosX = contentWidth / countTotalItems * (i + 1);
										float offsetX = initPosX / contentWidth;
										// Offsets under 0.15 snap to the start of the scroll.
										if (offsetX < 0.15f) {
												offsetX = 0;
										}

										//If is default costume -> not need to Scroll 
										if (charactersContent.GetChild (i).gameObject.name.Contains ("CostumeClassic")) {
												// The classic costume leaves the loop without a
												// spotlight, so the method falls through to a zero
												// offset.
												break;
										}

										GameObject findCorrectToSpotLight = charactersContent.GetChild (i).gameObject;
										findCorrectToSpotLight.GetComponent<ItemCharacter> ().spotLight.gameObject.SetActive (true);

										return new Vector2 (offsetX, 0);
								}
						}
				}
				return new Vector2 (0, 0);
		}

		/// <summary>
		/// Marks every loaded costume as unused before marking the current one, so only one loaded
		/// costume is in use.
		/// </summary>
		private void SwitchItem ()
		{
				// The ids cleared come from allCostumes values, so one-item groups clear item ids
				// and multi-item groups clear group ids.
				foreach (var element in allCostumes) {
						inventoryStateModel.SetItemUnUsed (element.Value.id);
				}
				inventoryStateModel.SetItemInUse (currentItemID);

				//reset resources
				buyPartSwitch.SetActive (false);
				buyPartInUse.SetActive (false);
		}

		/// <summary>
		/// Price and currency come from the first cost entry and stay 0 and empty for items without
		/// costs.
		/// </summary>
		private void AnalyticsTransactionReport (string groupID, string itemID)
		{
				ItemConfigData data = itemConfigModel.GetItem (itemID);
				int itemPrice = 0;
				string itemCurrency = string.Empty;
				if (data.costs.Count > 0) {
						itemPrice = data.costs [0].value;
						itemCurrency = data.costs [0].key;
				}
				analytics.TransactionEvent (itemID, data.quantity, itemID, data.itemType.ToString (), itemPrice, itemCurrency, "GRIND", itemID, "PURCHASE");
		}

		/// <summary>
		/// Achievements are chosen by the tab open at purchase time; with NONE none are increased.
		/// </summary>
		private void IncreaseAchievementItems ()
		{
				//If is Garfield costume - increase Garfield Achievements
				if (currentTab == CharacterSelectionTabs.GARFIELD) {
						achievementManager.IncreaseProgress ("New_Fur", 1);
						achievementManager.IncreaseProgress ("Lookin_Good", 1);
						achievementManager.IncreaseProgress ("High_Class_Cat", 1);
				} else if (currentTab == CharacterSelectionTabs.DANCES) {
						//Otherwise the costume is for Dances - increase Dances Achievements
						achievementManager.IncreaseProgress ("Let's_Dance", 1);
						achievementManager.IncreaseProgress ("Boggie_Down", 1);
						achievementManager.IncreaseProgress ("Dance_Floor_Duke", 1);
				}
		}

		/// <summary>
		/// The character selection closes before the shop modal is added, and the shop opens on its
		/// STORE tab with the currency type passed along.
		/// </summary>
		private void OpenStore (string insufficientCurrencyType = "")
		{
				Close ();

				modalityManager.Add (new AppModalHandle ("Prefabs/Popup/Map/Shop", IModalMaskType.Masked), true, false);
				shopModalStarted.Dispatch (ModalPopupShop.ShopTabs.STORE, insufficientCurrencyType);
		}

		/// <summary>
		/// Dispatches the closed signal, resets the open flag, plays the close sound and closes the
		/// modal view on this object.
		/// </summary>
		private void Close ()
		{
				//Dispatch signal to enable FB and FreeCointButtons in HEaderUI
				characterSelectionClosedSignal.Dispatch ();
				openCharacterSelection = false;

				//Play clip
				soundManager.PlaySound (CustomSoundMapping.Map.MenuClose, SoundLayer.Main);

				gameObject.GetComponent<AppModalView> ().Close ();
		}

		/// <summary>
		/// Runs each frame while subscribed, waiting until the content nearly stops moving (under
		/// 0.005 per frame) and then easing it so the element at lastInCenter, offset by 0.15,
		/// reaches centerSnapElement.
		/// </summary>
		private void CenterElement ()
		{
				// Throws if lastInCenter names no loaded scroll instance, so it must be a group id
				// present in allCostumesGameObjects.
				elementForSnapPosX = allCostumesGameObjects [lastInCenter].transform.position.x + 0.15f;
				scrollContentSnap = charactersContent;
				currentFramePosx = scrollContentSnap.transform.position.x;
				// A zero on either side skips the frame; the first call after a fresh start only
				// stores the position.
				if (previusFramePosx != 0 && currentFramePosx != 0) {
						diffBetweenFrames = Mathf.Abs (currentFramePosx - previusFramePosx);
						if (diffBetweenFrames < 0.005) {
								posDiffSnap = centerSnapElement.position.x - elementForSnapPosX;
								newPosSnap = scrollContentSnap.transform.position;
								// Moves three times the remaining gap per second; example: a gap
								// of 1 at 0.02 s per frame moves the content 0.06.
								newPosSnap.x += posDiffSnap * 3 * Time.deltaTime;
								scrollContentSnap.transform.position = newPosSnap;
								// Counting starts only inside the snap zone; summing |x| reaches 2
								// after a number of frames that depends on how far the element
								// sits from world x 0.
								if (elementForSnapPosX > leftSnapAreaLimit && elementForSnapPosX < rightSnapAreaLimit) {
										acumalateToUnsubscribeUpdater += Mathf.Abs (elementForSnapPosX);
										if (acumalateToUnsubscribeUpdater >= 2f)
												updater -= CenterElement;
								}
						}
				}
				// Stored every call, moving or not, so the next call compares against this frame.
				previusFramePosx = currentFramePosx;
		}

		/// <summary>
		/// Restarts centering after a drag with a cleared counter; the removal first keeps only one
		/// CenterElement subscribed.
		/// </summary>
		public void DragFinished ()
		{
				acumalateToUnsubscribeUpdater = 0;
				updater -= CenterElement;
				updater += CenterElement;
		}

		/// <summary>
		/// Stops snapping so it does not fight the user's drag.
		/// </summary>
		public void DragStarted ()
		{
				updater -= CenterElement;
		}

		#region Handlers
		public void OnClickHandlerClose ()
		{
				Close ();
		}

		public void OnClickHandlerGarfield ()
		{

				//Play clip
				soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

				EnableTab (CharacterSelectionTabs.GARFIELD);
		}

		public void OnClickHandlerDances ()
		{
				//Play clip
				soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

				EnableTab (CharacterSelectionTabs.DANCES);
		}

		public void OnClickHandlerSwitch ()
		{
				//Play clip
				soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

				SwitchItem ();
				Close ();
		}

		/// <summary>
		/// Buys a whole costume group. Without internet only the no-connection popup appears;
		/// otherwise the store result decides whether the group entry is removed, and a
		/// notification is shown for every result code.
		/// </summary>
		public void OnclickHandlerBuyAllCostumes (string groupID)
		{
				if (!networkCheck.HasInternetConnection ()) {
						networkCheck.ShowNoConnectionPopup ();
						return;
				}

				storeManager.BuyItemGroup (groupID).Done (result => {
						//Purchaze completed Successfully
						if (result.resultCode == BuyItemResultCode.Success) {
								Debug.LogError ("Success  =====> " + groupID);
								// The promotion sale analytics needs the configured start and end
								// times, parsed as dates and sent in long date form.
								if (groupID == "PromotionCostumeAvalanche") {
										string startDate = System.DateTime.Parse (generalParametersConfigModel.GetString ("PromotingPurchaseStartTime", string.Empty)).ToLongDateString ();
										string endDate = System.DateTime.Parse (generalParametersConfigModel.GetString ("PromotingPurchaseEndTime", string.Empty)).ToLongDateString ();
										analytics.SalesPurchaseButton (startDate, endDate, "COSTUMEAVALANCHE", PromotingPurchasingManager.Origin.CHARACTER_SELECT.ToString ());
								}
								// A bought group leaves the scroll, which also re-shows the
								// costume in use.
								RemoveItemFromCharacterSelectionScreen (groupID);
						}
						ShowNotificationPopup (result.resultCode, groupID);
				});
		}

		private void OnPromotionPeriodJustEnded ()
		{
				RemoveItemFromCharacterSelectionScreen ("PromotionCostumeAvalanche");
		}

		/// <summary>
		/// Removes one group entry: empties its images, shifts every child 500 to the left,
		/// re-shows the in-use costume, destroys the entry and shrinks the content by 500. Nothing
		/// happens when the group id is not loaded.
		/// </summary>
		private void RemoveItemFromCharacterSelectionScreen (string groupID)
		{
				Vector3 tempOffset = new Vector3 ();
				// The loop must end with break after Remove, because changing a Dictionary while
				// enumerating it throws on the next step.
				foreach (var element in allCostumesGameObjects) {
						if (element.Key == groupID) {
								itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint (promotionImageHolder);
								itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint (allCostumesGameObjects [groupID].GetComponent<ItemCharacter> ().imageHolder);
								string charachterIdInUse = string.Empty;
								// The shift includes the entry being removed, since it is
								// destroyed only after this loop.
								for (int i = 0; i < charactersContent.childCount; i++) {
										tempOffset = charactersContent.GetChild (i).localPosition;
										tempOffset.x -= 500;
										charactersContent.GetChild (i).localPosition = tempOffset;
										//Get charachter item in use
										if (inventoryStateModel.ItemInUse (charactersContent.GetChild (i).gameObject.name)) {
												charachterIdInUse = charactersContent.GetChild (i).gameObject.name;
												ItemConfigData itemInUseConfig = itemConfigModel.GetConfig (charachterIdInUse);
												characterSelectionShowBig.Dispatch (itemInUseConfig, charachterIdInUse);
										}
								}
								UnityEngine.Object.Destroy (allCostumesGameObjects [groupID]);
								allCostumesGameObjects.Remove (groupID);
								// The content shrinks by the same 500 the children moved, so the
								// scroll range matches the remaining items.
								float contetTotalwidth = charactersContent.GetWidth ();
								contetTotalwidth -= 500;
								charactersContent.SetWidth (contetTotalwidth);
								CalculateNormalizedOffsetForScroll ();
								// Calling CalculateNormalizedOffsetForScroll here re-lights the
								// spotlight on the in-use item; its returned offset is not applied
								// to the scroll view.
								break;
						}
				}
		}

		/// <summary>
		/// Buys currentItemID, set by the last show-big signal. On success the buy layouts are
		/// hidden, achievements increase, the item is switched into use and a transaction is
		/// reported; every result ends in a notification popup.
		/// </summary>
		public void OnclickHandlerBuy ()
		{
				//Play clip
				soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

				//Show the spinnig progess
				contactingStoreOverlay.SetActive (true);

				storeManager.BuyItem (currentItemID).Done (result => {
						// handle buy coplete
						if (result.resultCode == BuyItemResultCode.Success) {
								// The overlay is hidden for every result code.
								contactingStoreOverlay.SetActive (false);
								buyPartStandardBuy.SetActive (false);
								buyPartStandardBuyWithDiscount.SetActive (false);
								IncreaseAchievementItems ();
								SwitchItem ();
								AnalyticsTransactionReport (currentGroupItemID, currentItemID);
						} else {
								contactingStoreOverlay.SetActive (false);
						}
						ShowNotificationPopup (result.resultCode, currentGroupItemID, currentItemID);
				});
		}

		/// <summary>
		/// Opens the Facebook prompt only when online and not logged in; when already logged in the
		/// tap only plays a sound.
		/// </summary>
		public void OnClickHandlerFacebook ()
		{
				//Play clip
				soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

				if (networkCheck.HasInternetConnection ()) {
						if (generalServices.FacebookIsLogged () == false) {
								modalityManager.Add (new AppModalHandle ("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
								promptModalStarted.Dispatch (true, false);
						}
				} else {
						networkCheck.ShowNoConnectionPopup ();
				}
		}

		/// <summary>
		/// Records the shop entry point before opening it with soft currency selected.
		/// </summary>
		public void OnClickHandlerSoftCurrencyPlus ()
		{
				ModalPopupShop.ShopOpenedFrom = "CHARACTER_SELECT_PLUS";
				OpenStore ("SOFT");
		}

		public void OnClickHandlerHardCurrencyPlus ()
		{
				OpenStore ("HARD");
		}
		#endregion

		#region Listeners
		/// <summary>
		/// Prepares the modal each time it starts: refreshes Facebook-restricted costumes after a
		/// login, builds the scroll content on first use, drops the promotion when it no longer
		/// applies, then shows the active tab, currency and snap limits before arming the delayed
		/// activation.
		/// </summary>
		private void OnCharacterSelectionModalStarted ()
		{
				// These refreshes call SetBuyPart without a group id, so a promotion button wired
				// here would receive an empty group id.
				if (refreshFbConnectItems) {
						foreach (ItemConfigData itemData in itemServices.GetAllItemsWithFbConnectedRestriction()) {
								if (itemData.category == "Costumes") {
										SetBuyPart (itemData);
								}
						}
						refreshFbConnectItems = false;
				}

				// Building happens only while the group list is empty, so it runs once per object
				// unless no groups are configured.
				if (allGroupConfigDataList.Count == 0) {
						allGroupConfigDataList = itemGroupConfigModel.GetAllGroups ();
						itemServices.Init ();
						itemServices.SortGroupListItems (allGroupConfigDataList, ItemServices.SortOrder.ASC);

						// The promotion is loaded before the regular costumes, so it becomes the
						// left-most entry.
						if (generalServices.IsPurchasePromotionActive () && !itemServices.HasAllCostumesInInventory ()) {
								LoadByCategory (charactersContent.gameObject, "PromotionCostumes");
						}
						LoadByCategory (charactersContent.gameObject, "Costumes");
						currentTab = CharacterSelectionTabs.GARFIELD;
				}

				//check if all costumes buyed, remove listCost item from Content
				if (!generalServices.IsPurchasePromotionActive () || itemServices.HasAllCostumesInInventory ()) {
						// Also runs on starts where the promotion was never loaded, in which case
						// the removal finds nothing and does nothing.
						RemoveItemFromCharacterSelectionScreen ("PromotionCostumeAvalanche");
				}

				analytics.ShopEnteredEvent ("GARFILD", "GARFILD", "CHARACTER_SELECT", "MAP");

				// Uses the stored tab, so reopening returns to the last tab and re-centers on the
				// costume in use.
				EnableTab (currentTab);
				ChangeCurrencyText ();

				// The snap zone is taken from the center element's world position at start, so
				// later moves of that element are not reflected until the next start.
				leftSnapAreaLimit = centerSnapElement.position.x - snapAreaWidth;
				rightSnapAreaLimit = centerSnapElement.position.x + snapAreaWidth;

				// Remove then add keeps one subscription even if the modal is started twice before
				// it opens.
				updater -= OpenCharacterSelectionInNextFrame;	
				updater += OpenCharacterSelectionInNextFrame;	
		}

		private void OnCurrencyStateChanged ()
		{
				ChangeCurrencyText ();
		}

		private void OnCharacterSelectionPopupAnimationInFinished ()
		{
		}

		private void OnCharacterSelectionPopupAnimationOutFinished ()
		{
		}

		/// <summary>
		/// Stores the shown item and group for the buy and switch handlers, fills the window, and
		/// restarts centering only when a different item id is shown.
		/// </summary>
		private void OnCharacterSelectionShowBig (ItemConfigData itemData, string groupID)
		{
				currentItemID = itemData.id;
				currentGroupItemID = groupID;
				FillMainWindow (itemData, groupID);
				// Comparing with lastInCenter avoids restarting the snap when the same element is
				// shown again.
				if (lastInCenter != itemData.id) {
						lastInCenter = itemData.id;
						updater -= CenterElement;
						updater += CenterElement;
				}
		}

		/// <summary>
		/// Only a successful login sets the refresh flag, and the listener then removes itself so
		/// later logins are ignored.
		/// </summary>
		private void OnSocialLoginCompletedSignal (bool status, string msg)
		{
				if (status) {
						refreshFbConnectItems = true;
						socialLoginCompletedSignal.RemoveListener (OnSocialLoginCompletedSignal);
				}
		}

		private void OnModelSyncCompletedSignal ()
		{
		}

		/// <summary>
		/// After the Facebook prompt closes, the buy area is redrawn only if the shown item is a
		/// costume with a Facebook restriction.
		/// </summary>
		private void OnPromptAnimationOutFinished ()
		{
				foreach (ItemConfigData itemData in itemServices.GetAllItemsWithFbConnectedRestriction()) {
						if (itemData.category == "Costumes" && itemData.id == currentItemID) {
								SetBuyPart (itemData, currentGroupItemID);
						}
				}
		}

		/// <summary>
		/// Insufficient currency sends the player to the shop tab for the missing currency; any
		/// other result dispatches currencyStateChanged, which refreshes the displayed balance.
		/// </summary>
		private void OnBuyNotificationPopupAnimationOutFinished (BuyItemResultCode resultCode, string insufficientCurrencyType)
		{
				if (resultCode != BuyItemResultCode.InsufficientCurrency) {
						currencyStateChanged.Dispatch ();
				} else {
						ModalPopupShop.ShopOpenedFrom = "INSUFFICIENT_CURRENCY";
						OpenStore (insufficientCurrencyType);
				}
		}

		/// <summary>
		/// Called when a new scroll element reaches the center. lastInCenter is set first, so the
		/// show-big handler below does not restart centering when the dispatched id equals
		/// newInCenter.
		/// </summary>
		private void OnCharacterSelectionNewElementInCenter (string newInCenter)
		{
				lastInCenter = newInCenter;
				ItemConfigData loadedConfig = null;

				// Regular entries use their item config directly; ids containing Promotion are
				// rebuilt from their group config.
				if (newInCenter.Contains ("Promotion") == false) {
						loadedConfig = itemConfigModel.GetItem (newInCenter);
				} else {
						if (loadedConfig == null) {
								loadedConfig = new ItemConfigData ();
								ItemGroupConfigData promotionDataGroup = itemGroupConfigModel.GetConfig (newInCenter);
								loadedConfig.id = newInCenter;

								//Find pack cost item from list group config
								List<ItemConfigData> sortedDataList = itemServices.GetSortedListItem (promotionDataGroup, ItemServices.SortOrder.ASC);

								// The first PackCost item in ascending order supplies the in-app
								// purchase id, which makes SetBuyPart show the promotion purchase
								// button.
								for (int j = 0; j < sortedDataList.Count; j++) {
										if (sortedDataList [j].itemType == ItemType.PackCost) {
												loadedConfig.iapConfigId = sortedDataList [j].iapConfigId;
												break;
										}
								}

								// The group's properties supply the title, description and big
								// image shown for the promotion.
								loadedConfig.properties = promotionDataGroup.properties;	
						}
				}
				// Passing newInCenter as the group id lets the promotion button buy this group.
				characterSelectionShowBig.Dispatch (loadedConfig, newInCenter);
		}
		#endregion
}
