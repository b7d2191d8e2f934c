/*
 * StrangeIoC signal with no arguments; Dispatch notifies all current listeners.
 */
using strange.extensions.signal.impl;

public class CharacterSelectionPopupAnimationInFinished: Signal
{
}
