/*
 * Payload-free StrangeIoC signal; listeners are invoked with no parameters.
 */
using strange.extensions.signal.impl;

public class EventNotConnectedPopupModalStarted : Signal
{
}
