/*
 * StrangeIoC signal without a payload; listeners run on each Dispatch.
 */
using strange.extensions.signal.impl;

public class MysteryBoxTutorialBought: Signal
{
}
