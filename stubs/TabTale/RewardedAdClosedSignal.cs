// Replacement for the publisher SDK's RewardedAdClosedSignal (rewarded ads).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>A rewarded video closed; true when it had been shown.</summary>
    public class RewardedAdClosedSignal : Signal<bool>
    {
    }
}
