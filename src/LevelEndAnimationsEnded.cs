/*
 * Payload-free StrangeIoC signal; listeners run with no arguments on Dispatch.
 */
using TabTale;
using strange.extensions.signal.impl;

public class LevelEndAnimationsEnded: Signal
{
}
