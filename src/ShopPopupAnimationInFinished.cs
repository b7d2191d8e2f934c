/*
 * Argument-less StrangeIoC signal; Dispatch runs listeners with no data.
 */
using strange.extensions.signal.impl;

public class ShopPopupAnimationInFinished : Signal
{
}
