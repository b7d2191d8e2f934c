/*
 * Argument-less StrangeIoC signal; Dispatch calls listeners with no data.
 */
using strange.extensions.signal.impl;

public class OdieArrived: Signal
{
}
