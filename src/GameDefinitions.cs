/*
 * Shared static game definitions: the game mode enum, a per-mode objective text lookup, the
 * resource paths of popup prefabs for the map and level scenes, and a load flag.
 */
using System.Collections.Generic;

public class GameDefinitions
{
	/// <summary>
	/// Starts empty here, so indexing it by any mode throws until entries are added.
	/// </summary>
	public static Dictionary<GameModes, string> objectives = new Dictionary<GameModes, string>();

	public enum GameModes{BASIC, ANGER_MANAGEMENT, FIRST_TO_FINISH, NOWHERE_TO_RUN, BELLY_RUMBLE, RIOT, EVENT_MODE};

	/// <summary>
	/// Popup prefab paths for the map scene, written without file extensions in the form Unity's
	/// Resources.Load takes.
	/// </summary>
	public static string[] modalityPopupsForPoolMap = 
    {
        "Prefabs/Popup/Map/MessagePopup",
        "Prefabs/Popup/Map/PreLevelPopup",
        "Prefabs/Popup/Map/SettingsPopup",
        "Prefabs/Popup/Map/Shop",
		"Prefabs/Popup/Map/CharacterSelectionPopup",
        "Prefabs/Popup/Map/RateUsPopUp",
        "Prefabs/Popup/Map/DailyRewardPopUp",
       "Prefabs/Popup/Map/PromptPopup",
        "Prefabs/Popup/Map/PromotingPurchasingPanel",
        "Prefabs/Popup/Map/ChristmasPopUpPanel",
       "Prefabs/Facebook/ModalFacebookPermissionPopup",
		"Prefabs/Popup/Map/CreditsPanel",
        "Prefabs/Popup/Map/GetMoreLivesPopup",
        "GamePopups/AvailableEventsPopup",
        "GamePopups/EnterEventNamePopup",
        "GamePopups/EventLeaderboardPopup"
    };
	
	public static string[] modalityPopupsForPoolLevel = 
    {
		"Prefabs/Popup/Level/PausePanel",
		"Prefabs/Popup/Level/ReviveScreen",
        "Prefabs/Popup/Level/EndScreen",
        "Prefabs/Popup/Level/BigCountdown"
	};

	/// <summary>
	/// Static, so the value lasts for the app's lifetime and starts false.
	/// </summary>
	public static bool sharedImageHolderLoaded = false;
}
