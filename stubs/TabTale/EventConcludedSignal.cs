// Replacement for the publisher SDK's EventConcludedSignal (timed events).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>An ended event's prizes were paid and the event, given by id, is concluded.</summary>
    public class EventConcludedSignal : Signal<string>
    {
    }
}
