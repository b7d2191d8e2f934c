/*
 * StrangeIoC signal that hands one string argument to its listeners.
 */
using strange.extensions.signal.impl;

public class GoToLevel: Signal<string>
{
}
