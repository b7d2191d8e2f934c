/*
 * StrangeIoC signal with no payload, notifying listeners when dispatched.
 */
using strange.extensions.signal.impl;

public class OutOfLivesPopupAnimationOutFinished: Signal
{
}
