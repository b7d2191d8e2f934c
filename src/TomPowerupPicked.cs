/*
 * Argument-less StrangeIoC signal used as a plain notification.
 */
using strange.extensions.signal.impl;

public class TomPowerupPicked : Signal
{
}
