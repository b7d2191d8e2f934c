/*
 * Payload-free StrangeIoC signal; listeners are called without arguments.
 */
using strange.extensions.signal.impl;

public class RewardNotificationPopupAnimationOutFinished : Signal
{
}
