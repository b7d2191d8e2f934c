// Stand-in for the publisher SDK's ad locations (interstitials): a requested interstitial is shown and closed at
// once and its location reported done with success; no location view is ever left on screen.
using UnityEngine;

namespace TabTale.Publishing
{
    public class LocationResult
    {
        public bool success;
    }

    public interface ILocationManager
    {
        /// <summary>True while an ad location's view covers the game.</summary>
        bool IsViewVisible();
    }
}

namespace TabTale
{
    public class LocationManager : TabTale.Publishing.ILocationManager
    {
        [Inject] public RequestInterstitialSignal requestInterstitialSignal { get; set; }
        [Inject] public InterstitialDoneSignal interstitialDoneSignal { get; set; }

        [PostConstruct]
        public void Init()
        {
            requestInterstitialSignal.AddListener(ShowInterstitial);
        }

        public bool IsViewVisible()
        {
            return false;
        }

        private void ShowInterstitial()
        {
            Debug.Log("Interstitial (stand-in): shown and closed");
            TabTale.Publishing.LocationResult result = new TabTale.Publishing.LocationResult();
            result.success = true;
            interstitialDoneSignal.Dispatch(result);
        }
    }
}
