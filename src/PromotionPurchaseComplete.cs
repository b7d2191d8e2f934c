/*
 * StrangeIoC signal carrying no data; Dispatch calls every listener.
 */
using strange.extensions.signal.impl;

public class PromotionPurchaseComplete : Signal
{
}
