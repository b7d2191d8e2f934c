/*
 * Argument-less StrangeIoC signal whose listeners take no parameters.
 */
using strange.extensions.signal.impl;

public class ReviveAnimationOutFinished : Signal
{
}
