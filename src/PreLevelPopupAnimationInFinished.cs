/*
 * Argument-less StrangeIoC signal; listeners run with no parameters.
 */
using strange.extensions.signal.impl;

public class PreLevelPopupAnimationInFinished : Signal
{
}
