// Replacement for the publisher SDK's double up mystery box signal.
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>Grant an opened mystery box's rewards once more.</summary>
    public class DoubleUpMysteryBoxSignal : Signal<MysteryBoxData>
    {
    }
}
