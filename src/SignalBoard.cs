/*
 * Tracks the lifecycle of interstitial and rewarded-video ads in a single public state field,
 * driven by the ad signals that it subscribes to after injection. It mutes every sound layer when
 * a rewarded video is about to show and unmutes them when the video result arrives. It also
 * records the level of the last first-time level win.
 */
using UnityEngine;
using TabTale;

public class SignalBoard
{

	[Inject]
	public RequestInterstitialSignal requestInterstitialSignal { get; set;}
	
	[Inject]
	public InterstitialDoneSignal interstitialDoneSignal { get; set;}
	
	[Inject]
	public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set;}

	[Inject]
	public RequestAppShelfSignal requestAppShelfSignal { get; set;}

	[Inject]
	public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set;}

	[Inject]
    public RewardedAdWillShowSignal rewardedAdWillShowSignal { get; set;}

	[Inject]
	public RewardedAdClosedSignal rewardedAdClosedSignal { get; set;}

	[Inject]
	public RewardedAdResultSignal rewardedAdResultSignal { get; set;}

	[Inject]
	public FirstWinInLevelSignal FirstWinInLevelSignal { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	public enum AdState
	{
		NONE,
		INTERSTITIAL_OPENED,
		INTERSTITIAL_CLOSED,
		VIDEO_REQUESTED,
		VIDEO_OPENED,
		VIDEO_CLOSED
	}

	/// <summary>
	/// Only the latest ad event is kept: each rewarded signal overwrites it, and an interstitial
	/// request also overwrites any video state.
	/// </summary>
	public AdState adState;
    private int lastLevelWin;

    [PostConstruct]
	public void Iniitialize()
    {
        adState = AdState.NONE;
        
        requestInterstitialSignal.AddListener(OnInterstitialRequested);
        interstitialDoneSignal.AddListener(OnInterstitialDone);
		requestRewardedAdsSignal.AddListener(OnRequestRewardedAds);
		rewardedAdWillShowSignal.AddListener(OnRewardedAdWillShow);
		rewardedAdClosedSignal.AddListener(OnRewardedAdClosed);
		rewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);
		FirstWinInLevelSignal.AddListener(OnFirstLevelWin);

    }
	
	// Interstitial Listener
	public void OnInterstitialRequested()
	{
		// Set on request, before the interstitial actually appears.
		adState = AdState.INTERSTITIAL_OPENED;
	}
	
	public void OnInterstitialDone(TabTale.Publishing.LocationResult result)
	{
		// An interstitial only counts as closed if it was opened first; a done signal arriving in
		// any other state leaves the state unchanged.
		if(adState == AdState.INTERSTITIAL_OPENED)
		{
			adState = AdState.INTERSTITIAL_CLOSED;
		}
	}

	public void OnRequestRewardedAds(GameElementData data)
	{
		adState = AdState.VIDEO_REQUESTED;
	}

	public void OnRewardedAdWillShow()
	{
		soundManager.MuteAllLayers();
		adState = AdState.VIDEO_OPENED;
	}

	public void OnRewardedAdClosed(bool result)
	{
		// The closed state is set whatever the close flag says.
		adState = AdState.VIDEO_CLOSED;
	}

	public void OnRewardedAdResultSignal(bool watched, GameElementData result)
	{
		// Sound comes back once the video result arrives, whether or not it was watched.
		soundManager.UnMuteAllLayers(true);
	}

    public void OnFirstLevelWin(int level)
    {
        // Overwritten by every first win, so it holds only the most recent level.
        lastLevelWin = level;
    }



}
