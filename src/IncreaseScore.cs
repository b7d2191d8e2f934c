using strange.extensions.signal.impl;

/**
 * Signals that score should be increased
 * */
public class IncreaseScore: Signal<int>
{
}
