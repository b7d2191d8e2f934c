/*
 * Argument-less StrangeIoC signal used as a simple completion notification.
 */
using strange.extensions.signal.impl;

public class EnergyRestoredPopupAnimationOutFinished : Signal
{
}
