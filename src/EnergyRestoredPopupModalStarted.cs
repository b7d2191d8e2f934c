/*
 * StrangeIoC signal without arguments; listeners receive no data when dispatched.
 */
using strange.extensions.signal.impl;

public class EnergyRestoredPopupModalStarted : Signal
{
}
