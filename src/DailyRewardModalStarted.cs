/*
 * StrangeIoC signal with no payload, invoking listeners on every Dispatch.
 */
using strange.extensions.signal.impl;

public class DailyRewardModalStarted: Signal
{
}
