/*
 * Payload-free StrangeIoC signal; each Dispatch calls its listeners without data.
 */
using strange.extensions.signal.impl;

public class DailyRewardAnimationOutFinished: Signal
{
}
