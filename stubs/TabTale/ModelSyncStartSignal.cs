// Replacement for the publisher SDK's model sync start signal.
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>Syncing the state models with the game server started.</summary>
    public class ModelSyncStartSignal : Signal
    {
    }
}
