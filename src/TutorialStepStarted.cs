/*
 * StrangeIoC signal that hands a TutorialLevel.TutorialStep to each listener.
 */
using strange.extensions.signal.impl;

public class TutorialStepStarted: Signal<TutorialLevel.TutorialStep>
{
}
