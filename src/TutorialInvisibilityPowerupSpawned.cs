/*
 * StrangeIoC signal that hands one Powerup to its listeners.
 */
using strange.extensions.signal.impl;

public class TutorialInvisibilityPowerupSpawned: Signal<Powerup>
{
}
