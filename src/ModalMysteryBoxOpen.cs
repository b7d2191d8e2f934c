/*
 * Payload-free StrangeIoC signal; every Dispatch calls listeners without arguments.
 */
using strange.extensions.signal.impl;

public class ModalMysteryBoxOpen: Signal
{
}
