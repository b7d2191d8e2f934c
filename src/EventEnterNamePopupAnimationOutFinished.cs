/*
 * Argument-less StrangeIoC signal whose listeners are called on each Dispatch.
 */
using strange.extensions.signal.impl;

public class EventEnterNamePopupAnimationOutFinished : Signal
{
}
