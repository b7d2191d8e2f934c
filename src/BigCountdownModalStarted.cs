/*
 * StrangeIoC signal carrying one int argument to each added listener.
 */
using strange.extensions.signal.impl;

public class BigCountdownModalStarted : Signal<int>
{
}
