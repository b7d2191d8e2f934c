using strange.extensions.signal.impl;

/**
 * powerup finished and will be removed
 */
public class PowerUpFinished: Signal<Powerup>
{
}
