/*
 * Argument-less StrangeIoC signal acting as a bare notification.
 */
using strange.extensions.signal.impl;

public class RateUsModalStarted: Signal
{
}
