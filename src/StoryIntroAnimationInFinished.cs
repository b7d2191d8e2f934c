/*
 * StrangeIoC signal without a payload, invoking listeners on Dispatch.
 */
using strange.extensions.signal.impl;

public class StoryIntroAnimationInFinished: Signal
{
}
