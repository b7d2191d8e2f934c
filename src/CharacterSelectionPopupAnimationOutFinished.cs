/*
 * Argument-less StrangeIoC signal, dispatched as a bare notification to listeners.
 */
using strange.extensions.signal.impl;

public class CharacterSelectionPopupAnimationOutFinished: Signal
{
}
