/*
 * Argument-less StrangeIoC signal whose listeners receive no parameters.
 */
using strange.extensions.signal.impl;

public class StoryIntroAnimationOutFinished: Signal
{
}
