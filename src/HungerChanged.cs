using strange.extensions.signal.impl;

/**
 * Signals that patron meter hunger has changed, sends the current value as a parameter
 * */
public class HungerChanged: Signal<float>
{
}
