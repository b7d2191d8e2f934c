using strange.extensions.signal.impl;

/**
 * powerup resumed
 * */
public class PowerUpStarted: Signal<Powerup>
{
}
