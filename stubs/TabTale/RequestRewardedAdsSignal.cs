// Replacement for the publisher SDK's RequestRewardedAdsSignal (rewarded ads).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>Asks for a rewarded video paying the given reward.</summary>
    public class RequestRewardedAdsSignal : Signal<GameElementData>
    {
    }
}
