// Replacement for the publisher SDK's SocialSyncCompletedSignal (social sync).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>The player's social state was synced with the game server after a network connection.</summary>
    public class SocialSyncCompletedSignal : Signal
    {
    }
}
