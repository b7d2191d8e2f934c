/*
 * StrangeIoC signal carrying no data, serving only as a trigger.
 */
using strange.extensions.signal.impl;

public class EventAvailableEventsPopupModalStarted : Signal
{
}
