/*
 * Payload-free StrangeIoC signal whose listeners take no parameters at all.
 */
using strange.extensions.signal.impl;


public class CharacterSelectionModalStarted: Signal
{
}
