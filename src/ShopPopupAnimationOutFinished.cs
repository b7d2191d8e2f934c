/*
 * StrangeIoC signal carrying nothing, used as a completion notification.
 */
using strange.extensions.signal.impl;

public class ShopPopupAnimationOutFinished: Signal
{
}
