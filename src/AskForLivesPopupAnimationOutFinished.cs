/*
 * Payload-free StrangeIoC signal; its listeners run with no arguments on Dispatch.
 */
using strange.extensions.signal.impl;

public class AskForLivesPopupAnimationOutFinished : Signal
{
}
