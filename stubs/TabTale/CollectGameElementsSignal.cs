// Replacement for the publisher SDK's collect game elements signal.
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>Grant these game elements (currencies, items, progress) to the player.</summary>
    public class CollectGameElementsSignal : Signal<List<GameElementData>>
    {
    }
}
