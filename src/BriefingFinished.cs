/*
 * StrangeIoC signal with no payload; Dispatch simply invokes every listener.
 */
using strange.extensions.signal.impl;

public class BriefingFinished: Signal
{
}
