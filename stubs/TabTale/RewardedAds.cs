// Stand-in for the publisher SDK's rewarded video ads: always ready; a requested video is shown and closed at once
// and reported as watched, through the RewardedAd* signals.
using UnityEngine;

namespace TabTale.Publishing
{
    public interface IRewardedAds
    {
        bool IsAdReady();
    }
}

namespace TabTale
{
    public class RewardedAds : TabTale.Publishing.IRewardedAds
    {
        [Inject] public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }
        [Inject] public RewardedAdWillShowSignal rewardedAdWillShowSignal { get; set; }
        [Inject] public RewardedAdClosedSignal rewardedAdClosedSignal { get; set; }
        [Inject] public RewardedAdResultSignal rewardedAdResultSignal { get; set; }
        [Inject] public RewardedAdReadySignal rewardedAdReadySignal { get; set; }

        [PostConstruct]
        public void Init()
        {
            requestRewardedAdsSignal.AddListener(ShowAd);
        }

        public bool IsAdReady()
        {
            return true;
        }

        private void ShowAd(GameElementData reward)
        {
            Debug.Log("Rewarded video (stand-in): shown and watched");
            rewardedAdWillShowSignal.Dispatch();
            rewardedAdClosedSignal.Dispatch(true);
            rewardedAdResultSignal.Dispatch(true, reward);
            rewardedAdReadySignal.Dispatch(true);
        }
    }
}
