/*
 * StrangeIoC signal that hands one Patron to its listeners on Dispatch.
 */
using strange.extensions.signal.impl;

public class AlertWatcher: Signal<Patron>
{
}
