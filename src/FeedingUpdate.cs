/*
 * StrangeIoC signal passing a float and then a Patron to listeners.
 */
using strange.extensions.signal.impl;

public class FeedingUpdate: Signal<float, Patron>
{
}
