// Replacement for the publisher SDK's mystery box opened signal.
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>A mystery box was opened: its rolled reward is granted and shown.</summary>
    public class MysteryBoxOpenedSignal : Signal<MysteryBoxData>
    {
    }
}
