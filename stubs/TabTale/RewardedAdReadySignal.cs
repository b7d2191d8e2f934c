// Replacement for the publisher SDK's RewardedAdReadySignal (rewarded ads).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>A rewarded video became ready (true) or unavailable (false).</summary>
    public class RewardedAdReadySignal : Signal<bool>
    {
    }
}
