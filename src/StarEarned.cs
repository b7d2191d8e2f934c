/*
 * Payload-free StrangeIoC signal; each Dispatch notifies its listeners.
 */
using strange.extensions.signal.impl;

public class StarEarned: Signal
{
}
