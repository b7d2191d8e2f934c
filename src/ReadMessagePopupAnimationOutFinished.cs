/*
 * StrangeIoC signal carrying nothing; listeners run on Dispatch.
 */
using strange.extensions.signal.impl;

public class ReadMessagePopupAnimationOutFinished : Signal
{
}
