// Replacement for the publisher SDK's open mystery box signal.
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>Open one mystery box of this item from the inventory.</summary>
    public class OpenMysteryBoxSignal : Signal<ItemConfigData>
    {
    }
}
