/*
 * Payload-free StrangeIoC signal whose listeners receive no arguments.
 */
using strange.extensions.signal.impl;


public class ModalMysteryBoxRewardOutFinished: Signal
{
}
