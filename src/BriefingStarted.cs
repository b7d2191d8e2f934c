/*
 * Argument-less StrangeIoC signal; listeners are invoked on each Dispatch call.
 */
using strange.extensions.signal.impl;

public class BriefingStarted: Signal
{
}
