/*
 * StrangeIoC signal that passes one bool to its listeners.
 */
using strange.extensions.signal.impl;

public class TutorialPowerupActivated : Signal<bool>
{
}
