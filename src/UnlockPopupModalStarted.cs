/*
 * StrangeIoC signal passing a bool, a string and a LevelStation, in order.
 */
using strange.extensions.signal.impl;

public class UnlockPopupModalStarted: Signal<bool, string, LevelStation>
{
		
}
