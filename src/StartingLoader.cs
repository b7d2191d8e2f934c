/*
 * Drives the loading cover. It picks Chinese or English localization from the system language,
 * loads the tip strings, and each frame advances a progress bar whose speed depends on the loaded
 * scene name. Once the bar is full in the TapToPlay scene, it swaps the tip for the tap-to-play
 * button and the age popup. The click handler starts the game only after both consent keys exist
 * in PlayerPrefs. The object survives scene loads through DontDestroyOnLoad until that handler
 * destroys it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using TabTale;

public class StartingLoader : MonoBehaviour {

	public Text loadingTip;
	public Image loadingFill;
	public GameObject fbButton;
	public GameObject soundButton;
	public Button tapToPlayButton;
	public Text tapToPlayText;
	public Text copyrights;
	public GameObject underAgeScreenPopup;

	public Text biggestTitle;

	private float 	loadingCounter = 0;
	private float 	changeTipsAcumulate = 0;
	private string 	selectedLang = "English";
	private bool 	showProgressBarAndTips = true;

	private float 	speedTipsFactor = 0.07f;

	private float   progressBarSpeedFactor = 10f;
	
	/// <summary>
	/// Static, so the list is shared across instances and keeps its entries between scene loads;
	/// each run of Start appends another 26 entries.
	/// </summary>
	public static List<string> tips = new List<string> ();

	void Awake(){
		selectedLang = Application.systemLanguage.ToString ();
		// Any system language whose enum name contains "Chinese" maps to Chinese, and every other
		// language falls back to English.
		if (selectedLang.Contains ("Chinese")) {
			GameLocalization.language = "Chinese";
		} else {
			GameLocalization.language = "English";
		}
		copyrights.text = GameLocalization.Get ("copyrights");
	}

	// Use this for initialization
	void Start () {
		// Keys run from "tips1" through "tips26".
		for(int i = 1; i <= 26; i++){
			string temp = GameLocalization.Get ("tips" + i);
			tips.Add (temp);
		}

		tapToPlayText.text = GameLocalization.Get ("tapToPlayOnCover");
		biggestTitle.text = GameLocalization.Get ("bigTitleOnCover");

		DontDestroyOnLoad (this.gameObject);

	}
	
	// Update is called once per frame
	void Update () {

		// loadingCounter is still zero on the first frame, so the tip and bar appear from the
		// second frame on, and only once because the flag is then cleared.
		if (showProgressBarAndTips && loadingCounter > 0) {
			loadingTip.text = GetRandomTip ();
			loadingTip.gameObject.SetActive (true);
			loadingFill.gameObject.transform.parent.gameObject.SetActive (true);
			showProgressBarAndTips = false;
		}

		// This is tested only while the factor is still 10, so the switch to 1 happens once. The
		// counter gains deltaTime/factor per frame, so a full bar takes factor seconds: after 5
		// seconds at factor 10 the fill is 0.5.
		if (progressBarSpeedFactor == 10f && Application.loadedLevelName == "TapToPlay") {
			progressBarSpeedFactor = 1f;
		}

		loadingCounter += Time.deltaTime/progressBarSpeedFactor;

		if (loadingCounter < 1) 
		{
			changeTipsAcumulate += Time.deltaTime;
			loadingFill.fillAmount = loadingCounter;
		}
		else 
		{
			loadingFill.fillAmount = 1;
			if(Application.loadedLevelName == "TapToPlay" && !tapToPlayButton.gameObject.activeSelf){
				loadingTip.gameObject.SetActive (false);
				tapToPlayButton.gameObject.SetActive (true);
				underAgeScreenPopup.SetActive(true);
			}
			fbButton.SetActive (false);
			soundButton.SetActive (true);
		}

		// While the bar is filling, the tip changes once more than 3 seconds have accumulated; the
		// accumulator stops growing once the counter reaches 1.
		if (loadingFill.fillAmount < 1 && changeTipsAcumulate >3 ) {
			loadingTip.text = GetRandomTip();
			changeTipsAcumulate = 0;
		}

	}

	private string GetRandomTip(){
		// The int overload of Range excludes its upper bound, so the index stays below tips.Count.
		int randomTip = UnityEngine.Random.Range (0, tips.Count);
		return tips[randomTip];
	}

	public void OnClickHandlerLoadLevel(string sceneName){
		// Until both keys are stored, the tap does nothing, so the age popup has to be answered
		// before play can start.
		if(!PlayerPrefs.HasKey("isAgePromptAnswered") || !PlayerPrefs.HasKey("isSocialNetworkAllowed")){
			return;
		} else {
			
			if(LevelLoader.Loader.IntroVideoIsPlayed()){
				LevelLoader.Loader.PlayIntroVideo();
			}

			if(LevelLoader.Loader.loadMapAfterFirstLevel())
			{
				LevelLoader.LoadMap();
			} else {
				LevelLoader.Loader.matchStateModel.StartMatchInLevel(LevelLoader.Loader.firstLevelName);
				LevelLoader.LoadLevel();
			}

			LevelLoader.Loader.ShowFirstTimePromotingPurchas();

			// The 0.01 second delay lets the click handler finish before the persistent cover
			// object is removed.
			Destroy (this.gameObject, 0.01f);
		}
	}
}
