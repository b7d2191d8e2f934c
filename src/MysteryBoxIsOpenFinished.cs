/*
 * StrangeIoC signal carrying nothing; Dispatch notifies its listeners.
 */
using strange.extensions.signal.impl;

public class MysteryBoxIsOpenFinished: Signal
{
}
