/*
 * StrangeIoC signal that hands a single int to its listeners.
 */
using strange.extensions.signal.impl;

public class PreLevelPopupModalStarted : Signal<int>
{
}
