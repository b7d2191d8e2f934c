/*
 * Argument-less StrangeIoC signal acting as a plain notification to listeners.
 */
using strange.extensions.signal.impl;

public class EventNoEventsPopupModalStarted : Signal
{
}
