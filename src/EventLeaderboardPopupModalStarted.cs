/*
 * Payload-free StrangeIoC signal; listeners take no arguments when it fires.
 */
using strange.extensions.signal.impl;

public class EventLeaderboardPopupModalStarted : Signal
{
}
