/*
 * Opens the rate-us popup, logging an impression, when a signalled level equals one of five
 * configured spawn points, unless the "NeverShow" player preference is set. Spawn points are
 * re-read and the listener is re-added on each enable, and the listener is removed on disable.
 */
using UnityEngine;
using TabTale;

public class RateUsManager : GameView
{
	[Inject]
	public IRateUsService rateUsService { get; set; }

	[Inject]
	public ShowRateUsPanel showRateUsPanel { get; set; } 

	[Inject]
	public RateUsStateModel rateUsState { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	[Inject]
	public RateUsModalStarted rateUsModalStarted { get; set; }

	[Inject]
	public FirstWinInLevelSignal winLevelSignal { get; set; }

	[Inject]
	public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

	/// <summary>
	/// For analytics 
	/// </summary>
	[Inject]
	public DeltaDNAEventsService analytic { get; set; }

	
	/// <summary>
	/// Static and readable through GetRateUsLevelIndex; it holds the last signalled level while
	/// "NeverShow" is 0 and is left unchanged otherwise.
	/// </summary>
	private static int indexOfLevelRateUsShowed = 0;

	private int spawnPoint_1;
	private int spawnPoint_2;
	private int spawnPoint_3;
	private int spawnPoint_4;
	private int spawnPoint_5;	


	public static int GetRateUsLevelIndex { get {return indexOfLevelRateUsShowed;} }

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
		showRateUsPanel.RemoveListener(OpenRateUsPanel);
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();

		GetSponPointsOfRateUs();
		showRateUsPanel.AddListener(OpenRateUsPanel);
	}

	private void GetSponPointsOfRateUs()
	{
		spawnPoint_1 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_1", 0);
		spawnPoint_2 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_2", 0);
		spawnPoint_3 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_3", 0);
		spawnPoint_4 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_4", 0);
		spawnPoint_5 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_5", 0);
	}

	private void OpenRateUsPanel(int value) 
	{

		// Any non-zero "NeverShow" preference turns the popup off permanently, since nothing here
		// writes it back.
		int never = PlayerPrefs.GetInt("NeverShow", 0);

		if (never == 0)
		{
			indexOfLevelRateUsShowed = value;

			// Independent ifs: a level matching several spawn points, such as several keys
			// defaulting to 0, shows the popup once per match.
			if (value == spawnPoint_1)
			{
				ShowRateUs();
			}
			if (value == spawnPoint_2)
			{
				ShowRateUs();
			}
			if (value == spawnPoint_3)
			{
				ShowRateUs();
			}
			if (value == spawnPoint_4)
			{
				ShowRateUs();
			}
			if (value == spawnPoint_5)
			{
				ShowRateUs();
			}		
			
		}

    }

    private void ShowRateUs()
    {
		analytic.RateGameImpressionEvent();
		// The impression is sent before the modal is queued, and the started signal follows the
		// queueing.
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RateUsPopUp",IModalMaskType.Masked), true);
		rateUsModalStarted.Dispatch();
    }

}
