// Replacement for the publisher SDK's RequestInterstitialSignal (interstitial ads).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>Asks for an interstitial ad at the current location.</summary>
    public class RequestInterstitialSignal : Signal
    {
    }
}
