// Replacement for the publisher SDK's RequestAppShelfSignal (app shelf).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>Asks for the publisher's more-games shelf.</summary>
    public class RequestAppShelfSignal : Signal
    {
    }
}
