/*
 * StrangeIoC signal with no payload, serving as a bare trigger.
 */
using strange.extensions.signal.impl;

public class LevelRetry: Signal
{
}
