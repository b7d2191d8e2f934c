/*
 * StrangeIoC signal carrying no data, used as a plain notification.
 */
using strange.extensions.signal.impl;

public class ModalMysteryBoxPrizeListInFinished: Signal
{
}
