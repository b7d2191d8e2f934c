/*
 * StrangeIoC signal with no payload, notifying listeners without passing values.
 */
using strange.extensions.signal.impl;

public class EventEnterNamePopupModalStarted : Signal
{
}
