/*
 * Holds the UI references and state for one level button on the map. SetMapUI must be called
 * before any click, because the click handler forwards this station to mapUI.ShowPreLevelPopup.
 */
using UnityEngine.UI;
using UnityEngine;
using TabTale;
using PathologicalGames;


public class LevelStation : MonoBehaviour 
{
	public int levelindex;
	public Button button;
	public Text buttonText;

    public GameObject stars;
	public Image star1;
	public Image star2;
	public Image star3;

    public GameObject unlockGiftBoxSpawnPoint;
    public GameObject threeStarLights;

    [HideInInspector]
	public string unlockGiftGroupId;
	[HideInInspector]
	public GameObject unlockGiftBox;
	[HideInInspector]
	public bool unlockSeen = false;

	[HideInInspector]
	public MapUI mapUI;

    public void SetMapUI(MapUI m)
    {
        mapUI = m;
    }

	public void OnClickHandlerShowPreLevelPopup()
	{
		mapUI.ShowPreLevelPopup (this);
	}
}
