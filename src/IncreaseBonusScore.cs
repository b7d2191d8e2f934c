using strange.extensions.signal.impl;

/**
 * Signals that score should be increased
 * */
public class IncreaseBonusScore: Signal<int>
{
}
