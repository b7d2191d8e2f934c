/*
 * Payload-free StrangeIoC signal; each Dispatch invokes listeners without data.
 */
using strange.extensions.signal.impl;

public class PickedMisteryBox: Signal
{
}
