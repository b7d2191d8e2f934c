/*
 * StrangeIoC signal passing a Food and then a Patron, in that order.
 */
using strange.extensions.signal.impl;

public class FoodLaunched: Signal<Food, Patron>
{
}
