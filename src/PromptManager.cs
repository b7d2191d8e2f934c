/*
 * Shows the Facebook prompt popup when a signalled level equals one of five configured spawn
 * points and the player is not logged in and verified. Spawn points are re-read and the listener
 * is re-added each time the view is enabled, and the listener is removed on disable.
 */
using UnityEngine;
using TabTale;


public class PromptManager : GameView
{
	[Inject]
	public ShowPromptPanel showPromptPanel { get; set; } 

	[Inject]
	public SocialStateModel socialStateModel { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	[Inject]
	public PromptModalStarted promptModalStarted { get; set; }

	[Inject]
	public ISocialNetworkService facebookService { get; set;} 

	[Inject]
	public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

	[Inject]
	public ItemServices itemServices { get; set;} 

	[Inject]
	public GeneralServices generalServices { get; set;} 

	private int spawnPoint_1;
	private int spawnPoint_2;
	private int spawnPoint_3;
	private int spawnPoint_4;
	private int spawnPoint_5;
	
	/// <summary>
	/// Static and readable through GetPromptLevelIndex; each signal resets it to 0, and it keeps
	/// the level only when the player is not logged in and verified.
	/// </summary>
	private static int indexOfLevelFBShowed = 0;
	
	public static int GetPromptLevelIndex{ get {return indexOfLevelFBShowed;} }
	
	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		showPromptPanel.RemoveListener(OpenPromptPanel);
	}
	
	protected override void OnEnable()
	{
		base.OnEnable(); 
		// Reading the config here instead of in Start lets config changes take effect the next
		// time the view is enabled.
		GetSponPoints();
		showPromptPanel.AddListener(OpenPromptPanel);
	}
	
	
	private void GetSponPoints()
	{
		spawnPoint_1 = generalParametersConfigModel.GetInt("FBPanelSpawnPoint_1", 0);
		spawnPoint_2 = generalParametersConfigModel.GetInt("FBPanelSpawnPoint_2", 0);
		spawnPoint_3 = generalParametersConfigModel.GetInt("FBPanelSpawnPoint_3", 0);
		spawnPoint_4 = generalParametersConfigModel.GetInt("FBPanelSpawnPoint_4", 0);
		spawnPoint_5 = generalParametersConfigModel.GetInt("FBPanelSpawnPoint_5", 0);
	}
	
	private void OpenPromptPanel(int value) 
	{
		indexOfLevelFBShowed = 0;

		if (!generalServices.FacebookIsLoggedInAndVerified())
		{
			indexOfLevelFBShowed = value;
			
			// The checks are independent ifs, not else-ifs, so if two spawn points share a value
			// (say both default to 0), a matching level calls ShowPrompt once per match.
			if (value == spawnPoint_1)
			{
				ShowPrompt();
			}
			if (value == spawnPoint_2)
			{
				ShowPrompt();
			}
			if (value == spawnPoint_3)
			{
				ShowPrompt();
			}
			if (value == spawnPoint_4)
			{
				ShowPrompt();
			}
			if (value == spawnPoint_5)
			{
				ShowPrompt();
			}	
		}
	}
	
	private void ShowPrompt()
	{

        // Login is checked again, so a direct call to ShowPrompt opens nothing for a logged-in,
        // verified player.
        if (!generalServices.FacebookIsLoggedInAndVerified())
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup"), true);

            promptModalStarted.Dispatch(true, false);
        }
	}

}
