/*
 * Runs the tap-to-play screen. It starts the start-screen music, finds the loader's sound button
 * on the CanvasTapToPlay object, and wires it to a toggle that flips the Main and Music layer
 * mutes and updates the button sprite. The static ttpControl refers to the most recently awoken
 * instance, and Escape quits the application.
 */
using TabTale;
using UnityEngine.UI;
using UnityEngine;

public class TapToPlayController : GameView
{
	[Inject]	public SoundManager soundManager { get; set; }

	[Inject] 	public MatchStateModel matchStateModel {get; set;}
	[Inject]	public MapConfigModel mapConfigModel { get; set; }
	[Inject] 	public LevelStateModel levelStateModel {get; set;}
	[Inject]	public MapStateModel mapStateModel { get; set; }

	[Inject]
	public RequestInterstitialSignal requestInterstitialSignal { get; set; }

	[Inject]
	public InterstitialChecker interstitialChecker { get; set; }

	[Inject]
	public InterstitialDoneSignal interstitialDoneSignal { get; set; }

	[Inject]
	public IModalityManager						modalityManager				{ get; set; }

	public Sprite musicOn;
	public Sprite musicOff;
	private Button soundButton;

	public static TapToPlayController ttpControl = null;


	void Update(){
		if (Input.GetKeyDown(KeyCode.Escape)){
			Debug.LogError(" EXIT  ");
			Application.Quit ();
		}
	}

	protected override void Awake() {
		base.Awake();
		ttpControl = this;
	}
	
	protected override void Start() {  
		base.Start();
		soundManager.PlaySound (CustomSoundMapping.Map.MusicStartScreen, SoundLayer.Music, true);

		// If the canvas is absent, soundButton stays null and no listener is added.
		GameObject tapCanvas = GameObject.Find("CanvasTapToPlay");
		if(tapCanvas != null){
			StartingLoader startingScript = tapCanvas.GetComponent<StartingLoader>();
			soundButton = startingScript.soundButton.GetComponent<Button>();
		}


		if (soundButton != null) {
			soundButton.onClick.AddListener (() => {ToggleSound();});
		}

	}

	private void OnSoundReady ()
	{
	}
	
	private void ToggleSound(){
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		// Each layer is flipped on its own, so if the two start in different mute states they stay
		// different.
		if (soundManager.IsLayerMuted (SoundLayer.Main)) {
			soundManager.UnMuteSoundLayer (SoundLayer.Main);
		} else {
			soundManager.MuteSoundLayer (SoundLayer.Main);
		}
		if (soundManager.IsLayerMuted (SoundLayer.Music)) {
			soundManager.UnMuteSoundLayer (SoundLayer.Music);
		} else {
			soundManager.MuteSoundLayer (SoundLayer.Music);
		}
		UpdateSoundButtons ();
	}
	
	private void UpdateSoundButtons(){
		// The icon is the button's first child, and its sprite follows the Main layer only.
		Image soundImage = soundButton.gameObject.transform.GetChild (0).GetComponent<Image> (); 
		if (soundManager.IsLayerMuted(SoundLayer.Main)) {
			soundImage.sprite = musicOff;
		} else {
			soundImage.sprite = musicOn;
		}
	}

}
