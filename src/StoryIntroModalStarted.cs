/*
 * StrangeIoC signal with no data, acting as a simple trigger.
 */
using strange.extensions.signal.impl;

public class StoryIntroModalStarted: Signal
{
}
