/*
 * Payload-free StrangeIoC signal used as a completion notification.
 */
using strange.extensions.signal.impl;

public class ObjectiveSlideInFinished: Signal
{
}
