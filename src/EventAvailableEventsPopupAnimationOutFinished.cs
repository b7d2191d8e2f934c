/*
 * Payload-free StrangeIoC signal; Dispatch runs its listeners with no parameters.
 */
using strange.extensions.signal.impl;

public class EventAvailableEventsPopupAnimationOutFinished : Signal
{
}
