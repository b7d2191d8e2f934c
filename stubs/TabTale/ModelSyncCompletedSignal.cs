// Replacement for the publisher SDK's model sync completed signal.
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>Syncing the state models with the game server finished.</summary>
    public class ModelSyncCompletedSignal : Signal
    {
    }
}
