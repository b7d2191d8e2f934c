/*
 * StrangeIoC signal carrying no data; every Dispatch calls its listeners.
 */
using strange.extensions.signal.impl;

public class EventNotConnectedPopupAnimationOutFinished : Signal
{
}
