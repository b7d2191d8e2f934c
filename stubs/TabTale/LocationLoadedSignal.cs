// Replacement for the publisher SDK's LocationLoadedSignal (ad locations).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>An ad location finished loading with its result.</summary>
    public class LocationLoadedSignal : Signal<TabTale.Publishing.LocationResult>
    {
    }
}
