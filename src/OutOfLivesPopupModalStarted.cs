/*
 * Payload-free StrangeIoC signal; listeners take no parameters.
 */
using strange.extensions.signal.impl;

public class OutOfLivesPopupModalStarted: Signal
{
}
