// Replacement for the publisher SDK's RelationshipsUpdateSignal (social relationships).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>The player's friends (relationships) were refreshed.</summary>
    public class RelationshipsUpdateSignal : Signal
    {
    }
}
