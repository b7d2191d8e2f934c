// Replacement for the publisher SDK's InterstitialDoneSignal (interstitial ads).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>An interstitial ad finished with the location's result.</summary>
    public class InterstitialDoneSignal : Signal<TabTale.Publishing.LocationResult>
    {
    }
}
