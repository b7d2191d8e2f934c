/*
 * StrangeIoC signal with no payload, invoking listeners on Dispatch.
 */
using strange.extensions.signal.impl;

public class ModalMysteryBoxRewardInFinished: Signal
{
}
