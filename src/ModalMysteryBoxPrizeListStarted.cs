/*
 * StrangeIoC signal passing one string argument to each listener.
 */
using strange.extensions.signal.impl;

public class ModalMysteryBoxPrizeListStarted: Signal<string>
{
}
