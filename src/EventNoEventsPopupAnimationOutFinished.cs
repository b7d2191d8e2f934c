/*
 * StrangeIoC signal without a payload; Dispatch just invokes listeners.
 */
using strange.extensions.signal.impl;

public class EventNoEventsPopupAnimationOutFinished : Signal
{
}
