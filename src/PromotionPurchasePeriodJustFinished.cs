/*
 * Argument-less StrangeIoC signal, notifying listeners without passing values.
 */
using strange.extensions.signal.impl;

public class PromotionPurchasePeriodJustFinished : Signal
{
}
