/*
 * StrangeIoC signal without arguments, used as a plain notification.
 */
using strange.extensions.signal.impl;

public class PickedCurrency: Signal
{
}
