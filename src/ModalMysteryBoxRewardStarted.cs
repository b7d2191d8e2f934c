/*
 * Argument-less StrangeIoC signal acting as a simple trigger for listeners.
 */
using strange.extensions.signal.impl;


public class ModalMysteryBoxRewardStarted: Signal
{
}
