/*
 * Payload-free StrangeIoC signal used only as a trigger.
 */
using strange.extensions.signal.impl;

public class PreLevelPopupAnimationOutFinished : Signal
{
}
