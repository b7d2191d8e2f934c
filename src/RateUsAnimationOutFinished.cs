/*
 * StrangeIoC signal with no payload, invoking listeners on each Dispatch.
 */
using strange.extensions.signal.impl;

public class RateUsAnimationOutFinished: Signal
{
}
