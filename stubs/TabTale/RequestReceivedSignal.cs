// Replacement for the publisher SDK's RequestReceivedSignal (social requests).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>Received requests were shown to the player (null when a whole list was).</summary>
    public class RequestReceivedSignal : Signal<RequestStateData>
    {
    }
}
