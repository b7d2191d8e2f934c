// Replacement for the publisher SDK's RewardedAdResultSignal (rewarded ads).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>A rewarded video's result: watched to the end, and the reward it was asked for.</summary>
    public class RewardedAdResultSignal : Signal<bool, GameElementData>
    {
    }
}
