/*
 * Payload-free StrangeIoC signal; Dispatch invokes listeners without data.
 */
using strange.extensions.signal.impl;

public class UnlockPopupAnimationOutFinished: Signal
{
		
}
