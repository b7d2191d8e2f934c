// Replacement for the publisher SDK's RewardedAdWillShowSignal (rewarded ads).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>A rewarded video is about to show.</summary>
    public class RewardedAdWillShowSignal : Signal
    {
    }
}
