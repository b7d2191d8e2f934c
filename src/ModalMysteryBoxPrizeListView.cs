/*
 * Shows the prizes a mystery box can give, grouped by rarity, in an animated modal. When the
 * started signal arrives with a box config id, the reward service's templates for that box are
 * sorted into four id lists and the jackpot text is set. Each list then fills its scroll panel by
 * reusing and cloning a template "item" child, and the "AnimationIn" trigger fires. The close
 * button and the hardware back button both fire "AnimationOut", and the out-finished signal closes
 * the AppModalView. Signal listeners live only between OnEnable and OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TabTale;

public class ModalMysteryBoxPrizeListView : BaseModalView,IBackButtonListener
{
    
    /// <summary>
    /// Fetched only on the first started signal; BackAnimation uses it without a check, so it
    /// relies on that signal having come first.
    /// </summary>
    Animator animator;

    public GameObject jackPot;

    /// <summary>
    /// SetItem picks the item component by these objects' names ("RARE_PANEL", "SPECIAL_PANEL",
    /// "COMMON_PANEL", "VERY_COMMON_PANEL"), so the scene names must match exactly.
    /// </summary>
    public GameObject rarePanel;
    public GameObject specialPanel;
    public GameObject commonPanel;
    public GameObject veryCommonPanel;

    /// <summary>
    /// Written by GetAndSortRewards from the quantity of the jackpot shop item.
    /// </summary>
    public Text jackPotPrize;

    public Text title;
    public Text subTitle;
    public Text superLabel;
    public Text jackpotLabel;
    public Text rareLabel;
    public Text specialLabel;
    public Text commonLabel;
    public Text verycommonLabel;

    /// <summary>
    /// Every list below holds reward template ids, not element keys.
    /// </summary>
    List<RewardItemConfigData> listAllRewarsInBox = new List<RewardItemConfigData>();
    List<string> listOfRareItems = new List<string>();
    List<string> listOfSpecialItems = new List<string>();
    List<string> listOfCommonItems = new List<string>();
    List<string> listOfVeryCommonItems = new List<string>();

    /// <summary>
    /// Default box id; each started signal overwrites it before the rewards are read.
    /// </summary>
    string MysteryBoxConfigID = "MysteryBoxNormal";

    /// <summary>
    /// Filled from the "rarity" property strings by Enum.Parse, which is case-sensitive and throws
    /// on a string that is not a member name; NONE never puts an id into any list.
    /// </summary>
    public enum PrizeType { NONE, RARE, SPECIAL, COMMON, VERYCOMMON};



    [Inject]
    public RewardService rewardService { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set;}

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public CollectibleConfigModel collectibleConfigModel { get; set; }

    [Inject]
    public ModalMysteryBoxPrizeListStarted modalMysteryBoxPrizeListStarted{ get; set; }

    [Inject]
    public ModalMysteryBoxPrizeListInFinished modalMysteryBoxPrizeListInFinished { get; set; }

    [Inject]
    public ModalMysteryBoxPrizeListOutFinished modalMysteryBoxPrizeListOutFinished { get; set; }

    /// <summary>
    /// Runs once from Awake, so the labels keep the text from the language active at that moment.
    /// </summary>
    void Translate()
    {
        title.text = GameLocalization.Get("commonPrizes");
        subTitle.text = GameLocalization.Get("prizeListSubTitle");
        superLabel.text = GameLocalization.Get("prizeListSuperLabel");
        jackpotLabel.text = GameLocalization.Get("prizeListJackpotLabel");
        rareLabel.text = GameLocalization.Get("prizeListRareLabel");
        specialLabel.text = GameLocalization.Get("prizeListSpecialLabel");
        commonLabel.text = GameLocalization.Get("prizeListCommonLabel");
        verycommonLabel.text = GameLocalization.Get("prizeListVeryCommonLabel");
    }

    protected override void Awake ()
    {
        base.Awake ();
        Translate ();
    }

	// Use this for initialization
	protected override void Start ()
    {
        base.Start();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribed on each enable and removed in OnDisable, so a hidden view does not react to
        // these signals.
        this.modalMysteryBoxPrizeListStarted.AddListener(OnMysteryBoxPrizeStarted);
        this.modalMysteryBoxPrizeListOutFinished.AddListener(OnAnimationOutMysteryBoxPrizw);
        // Runs on every enable, before the started signal fills the panels, so the very common
        // panel's visibility and the view height follow the current campaign state.
        ChristmasPanel();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.modalMysteryBoxPrizeListStarted.RemoveListener(OnMysteryBoxPrizeStarted);
        this.modalMysteryBoxPrizeListOutFinished.RemoveListener(OnAnimationOutMysteryBoxPrizw);
    }


    /// <summary>
    /// Metodo para comezar la animacion para cargar los objetos en el panel poijo.
    /// </summary>
    void OnMysteryBoxPrizeStarted(string configID = "MysteryBoxNormal")
    {
        // Stored in the field because GetAndSortRewards reads it from there rather than taking a
        // parameter.
        MysteryBoxConfigID = configID;
        // The lists must be rebuilt before the panels read them.
        GetAndSortRewards();
        if(animator==null) animator = this.gameObject.GetComponent<Animator>();
        // An empty list leaves its panel holding only the template child, with whatever content it
        // already had.
        AddItemsInPanel(rarePanel, listOfRareItems);
        AddItemsInPanel(specialPanel, listOfSpecialItems);
        AddItemsInPanel(commonPanel, listOfCommonItems);
        AddItemsInPanel(veryCommonPanel, listOfVeryCommonItems);
        animator.SetTrigger( "AnimationIn");
    }


    /// <summary>
    /// Metodo para obtener los reward actuales y ordenarlos en las listas categorizadas
    /// </summary>
    void GetAndSortRewards()
    {
        // The reference is replaced on the next line by whatever list the service returns for the
        // box id.
        listAllRewarsInBox.Clear();
        listAllRewarsInBox = rewardService.RewardsList(MysteryBoxConfigID);

        // Cleared so that opening the modal again does not add the same ids a second time.
        listOfRareItems.Clear();
        listOfSpecialItems.Clear();
        listOfCommonItems.Clear();
        listOfVeryCommonItems.Clear();

        // Item elements are shop items (only RARE or SPECIAL kept) or the jackpot; State elements
        // are collectibles (only COMMON or VERYCOMMON kept). A template id is added once per
        // matching element, so a template with two matching elements appears twice.
        foreach (RewardItemConfigData rewardTemplate in listAllRewarsInBox)
        {
            foreach (GameElementData gameElement in rewardTemplate.rewards)
            {
                if( gameElement.type == GameElementType.Item )//item de shop, coins jackplost y items caros.
                {
                    // The last jackpot element seen sets the text. Example: quantity 25000
                    // formatted with "N00" gives "25,000" under an en-US culture, followed by a
                    // space and the localized coin suffix.
                    if(gameElement.key.Contains("Jackpot"))
                    {
                        jackPotPrize.text = itemConfigModel.GetQuantity(gameElement.key).ToString("N00")+" "+GameLocalization.Get("mysteryBoxRewardSufixCoins");
                    }
                    else
                    {
                        //obtiene las propiedades del item de la tienda.
                        List<GenericPropertyData> proporties = itemConfigModel.GetProperties( rewardTemplate.id );

                        //para comprobar en las propiedades. visibleInPrizeList=true y de que tipo es su rareza
                        foreach(GenericPropertyData prize in proporties)
                        {
                            // Boolean.Parse throws on any value other than true/false (case
                            // ignored). Each such property runs the rarity scan again, so
                            // duplicated visibility properties add the id again.
                            if(prize.id=="visibleInPrizeList" && Boolean.Parse(prize.value)==true)
                            {
                                foreach(GenericPropertyData rareness in proporties)
                                {
                                    if(rareness.id=="rarity")
                                    {
                                        // A shop item whose rarity is COMMON or VERYCOMMON is
                                        // skipped, and so is one with no "rarity" property.
                                        if(Enum.Parse(typeof(PrizeType),rareness.value).Equals(PrizeType.RARE))
                                        {
                                            listOfRareItems.Add(rewardTemplate.id);
                                        }
                                        if(Enum.Parse(typeof(PrizeType),rareness.value).Equals(PrizeType.SPECIAL))
                                        {
                                            listOfSpecialItems.Add(rewardTemplate.id);
                                        }

                                    }
                                }
                            }
                        }
                    }

                }

                // Checked on its own rather than as an else branch, but an element has a single
                // type, so at most one branch runs.
                if( gameElement.type == GameElementType.State )
                {
                    //obtiene las propiedades del coleccionable.
                    List<GenericPropertyData> proporties = collectibleConfigModel.GetProperies( rewardTemplate.id );
                    
                    //para comprobar en las propiedades. visibleInPrizeList=true y de que tipo es su rareza
                    foreach(GenericPropertyData prize in proporties)
                    {
                        if(prize.id=="visibleInPrizeList" && Boolean.Parse(prize.value)==true)
                        {
                            foreach(GenericPropertyData rareness in proporties)
                            {
                                if(rareness.id=="rarity")
                                {
                                    if(Enum.Parse(typeof(PrizeType),rareness.value).Equals(PrizeType.COMMON))
                                    {
                                        listOfCommonItems.Add(rewardTemplate.id);
                                    }
                                    if(Enum.Parse(typeof(PrizeType),rareness.value).Equals(PrizeType.VERYCOMMON))
                                    {
                                        listOfVeryCommonItems.Add(rewardTemplate.id);
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }
    }



    void  OnAnimationInMysteryBoxPrize()
    {
        
    }

    /// <summary>
    /// cuando termina la animacion obliga a terminar el modalView
    /// </summary>
    void OnAnimationOutMysteryBoxPrizw()
    {
        // Reached from the out-finished signal, after the "AnimationOut" trigger from
        // BackAnimation.
        this.gameObject.GetComponent<AppModalView>().Close();
    }




    /// <summary>
    /// add a list of items by parameter into a ScrollView panel
    /// </summary>
    /// <param name="root">Root.</param>
    /// <param name="listOfItems">List of item.</param>
    void AddItemsInPanel(GameObject root, List<string> listOfItems)
    {
        // The panel must contain "ScrollView/ViewPort/ListOfItems"; if that path is missing,
        // FindChild returns null and reading .gameObject throws.
        GameObject container = root.transform.FindChild("ScrollView/ViewPort/ListOfItems").gameObject;
        RemoveChildrenFromPanel(container);

        // The child named exactly "item" is the template; it shows the first entry and is cloned
        // for the rest, and RemoveChildrenFromPanel keeps it because of that name.
        GameObject firstCloneItem = root.transform.FindChild("ScrollView/ViewPort/ListOfItems/item").gameObject;  
        
        ScrollRect scrol = root.transform.FindChild("ScrollView").gameObject.GetComponent<ScrollRect>();
        // Zero moves the horizontal scroll back to the start for the new contents.
        scrol.horizontalNormalizedPosition = 0;

     
        //llenar el scrol
        for(int i = 0; i < listOfItems.Count; i++)
        {
            if(i > 0)
            {
                GameObject item = Instantiate(firstCloneItem);
                // Clones are named "item1", "item2" and so on, which differ from "item", so the
                // next rebuild destroys them.
                item.name="item"+i;

                // The parent is set directly, then scale and world position are copied from the
                // template so the clone starts where the template is.
                item.transform.parent = container.transform;
                item.transform.localScale = firstCloneItem.transform.localScale;
                item.transform.position = firstCloneItem.transform.position;

                SetItem(root,item,listOfItems[i]);
            }
            else//esto es para que el primer item no clonado se le agreguen los datos tmbn.
            {
                SetItem(root,firstCloneItem,listOfItems[i]);
            }
        }
    }

    /// <summary>
    /// Does nothing for a panel with any other name. Rare and special entries get the "rarityImage"
    /// asset, the coin quantity and a localized description from the item config; common and very
    /// common entries get only the collectible's "rarityImage", and both use MysteryCommonItem.
    /// </summary>
    void SetItem(GameObject itemRoot, GameObject thisItem, string itemID)
    {
        /** obtenemos los componentes de SCRIPST de casa item indivijual*/
        if( itemRoot.name == "RARE_PANEL")
        {
            MysteryRareItem itemComponent = thisItem.GetComponent<MysteryRareItem>();
            //obtiene la image dependiendo 
            itemComponent.SetImageIcon(itemConfigModel.GetAsset(itemID, "rarityImage").value);
            //obtiene la cantidad de moneda que vale el objeto
            itemComponent.SetAmountPrice(itemConfigModel.GetQuantity(itemID).ToString());            
            //obtiene la descripcion del objeto.
            foreach(GenericPropertyData item in itemConfigModel.GetProperties(itemID))
            {
                // If several description properties exist, the last one sets the text.
                if(item.id=="description")
                {
                    itemComponent.SetDescriptionText(GameLocalization.Get(item.value));
                }
            }
        }
        if( itemRoot.name == "SPECIAL_PANEL")
        {
            MysterySpecialItem itemComponent = thisItem.GetComponent<MysterySpecialItem>();
            //obtiene la image dependiendo 
            itemComponent.SetImageIcon(itemConfigModel.GetAsset(itemID, "rarityImage").value);
            //obtiene la cantidad de moneda que vale el objeto
            itemComponent.SetAmountPrice(itemConfigModel.GetQuantity(itemID).ToString());
            //obtiene la descripcion del objeto.
            foreach(GenericPropertyData item in itemConfigModel.GetProperties(itemID))
            {
                if(item.id=="description")
                {
                    itemComponent.SetDescriptionText(GameLocalization.Get(item.value));
                }
            }
        }
        
        if( itemRoot.name == "COMMON_PANEL")
        {            
            MysteryCommonItem itemComponent = thisItem.GetComponent<MysteryCommonItem>();
            List<AssetData> assets = collectibleConfigModel.GetAssets(itemID);
            foreach(AssetData item in assets)
            {
                // If several "rarityImage" assets exist, the last one sets the icon.
                if(item.id=="rarityImage")
                {
                    itemComponent.SetImageIcon(item.value);
                }
            }
        }
        
        if( itemRoot.name == "VERY_COMMON_PANEL")
        {            
            MysteryCommonItem itemComponent = thisItem.GetComponent<MysteryCommonItem>();
            List<AssetData> assets = collectibleConfigModel.GetAssets(itemID);
            foreach(AssetData item in assets)
            {
                if(item.id=="rarityImage")
                {
                    itemComponent.SetImageIcon(item.value);
                }
            }
        }
    }

    /// <summary>
    /// Destroys every child not named "item". Unity's Destroy takes effect after the current frame,
    /// so childCount and the indices stay fixed while this loop runs.
    /// </summary>
    void RemoveChildrenFromPanel(GameObject root)
    {
        for(int i = 0; i < root.transform.childCount; i++)
        {
            if(!root.transform.GetChild(i).gameObject.name.Equals( "item" ))
            {
                GameObject.Destroy( root.transform.GetChild(i).gameObject );
            }
        }
    }


    /// <summary>
    /// Only starts the closing animation; the close itself waits for the out-finished signal.
    /// </summary>
    void BackAnimation()
    {
        animator.SetTrigger( "AnimationOut");
    }

    /// <summary>
    /// Shows the very common panel and sets the height to 1924.9 when the campaign promotion check
    /// passes; otherwise hides it and sets 1655.
    /// </summary>
    void ChristmasPanel()
    {
        if (generalServices.IsCampaignPromotionActive(true))
        {
            veryCommonPanel.SetActive(true);
            gameObject.GetComponent<RectTransform>().SetHeight(1924.9f);            
        }
        else
        {
            veryCommonPanel.SetActive(false);
            gameObject.GetComponent<RectTransform>().SetHeight(1655f);
        }
    }


    #region CLICK


    /// <summary>
    /// Same path as the hardware back button: the out animation plays, then the out-finished signal
    /// closes the view.
    /// </summary>
    public void OnCloseButtomCliced()
    {
        BackAnimation();
    }

    #endregion

    #region hardwarebuton


    public void SubscribeToBackButtonEvent ()
    {

	}

    public void UnSubscribeFromBackButtonEvent ()
    {

	}

    /// <summary>
    /// Starts the same closing animation as the close button and always returns true.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        BackAnimation ();
        return true;
    }

	#endregion
}
