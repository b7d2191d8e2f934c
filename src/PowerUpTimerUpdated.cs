/*
 * StrangeIoC signal passing two float values to its listeners.
 */
using strange.extensions.signal.impl;

public class PowerUpTimerUpdated: Signal<float, float>
{
}
