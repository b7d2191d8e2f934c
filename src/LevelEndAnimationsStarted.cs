/*
 * StrangeIoC signal without arguments, notifying listeners on each Dispatch.
 */
using TabTale;
using strange.extensions.signal.impl;

public class LevelEndAnimationsStarted: Signal
{
}
