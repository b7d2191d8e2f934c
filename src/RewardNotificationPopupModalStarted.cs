/*
 * StrangeIoC signal with no payload, serving as a plain notification.
 */
using strange.extensions.signal.impl;


public class RewardNotificationPopupModalStarted : Signal
{
}
