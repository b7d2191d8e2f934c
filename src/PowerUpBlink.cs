using strange.extensions.signal.impl;

/**
 * powerup blinks to inform the user its about to end
 * */
public class PowerUpBlink: Signal<Powerup>
{
}
