/*
 * StrangeIoC signal without arguments, used as a completion trigger.
 */
using strange.extensions.signal.impl;

public class ReviveAnimationInFinished : Signal
{
}
