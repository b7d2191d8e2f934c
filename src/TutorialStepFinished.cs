/*
 * StrangeIoC signal passing one TutorialLevel.TutorialStep value to listeners.
 */
using strange.extensions.signal.impl;

public class TutorialStepFinished: Signal<TutorialLevel.TutorialStep>
{
}
