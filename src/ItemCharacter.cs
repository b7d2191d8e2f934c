/*
 * One entry in a character selection list. Both click handlers play the menu tap sound and
 * dispatch characterSelectionShowBig with the entry's item data and group ID, so character and
 * dance selection behave the same here.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ItemCharacter : GameView
{
	public GameObject silhouetteHolder;
	public Button charachterButton;
	public GameObject imageHolder;
	public Image spotLight;

	/// <summary>
	/// groupID and itemData are hidden in the inspector and must be assigned by code before any
	/// click, since both are passed straight into the dispatch.
	/// </summary>
	[HideInInspector]
	public string groupID;
    [HideInInspector]
    public ItemConfigData itemData;

    [Inject]
    public CharacterSelectionShowBig characterSelectionShowBig { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel
    { get; set; }

    protected override void Awake()
    {
        base.Awake();
    }

    [Inject]
    public SoundManager soundManager
    {
        set; get;
    }

    
    public void OnClickHandlerCharacterSelect() 
	{
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        characterSelectionShowBig.Dispatch(itemData, groupID);
	}

	public void OnClickHandlerDanceSelect() 
	{
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        characterSelectionShowBig.Dispatch(itemData, groupID);
    }    
}
