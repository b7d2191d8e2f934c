// Replacement for the publisher SDK's RelationshipsScoresUpdateSignal (social relationships).
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>The friends' level scores were refreshed for these level ids.</summary>
    public class RelationshipsScoresUpdateSignal : Signal<HashSet<string>>
    {
    }
}
