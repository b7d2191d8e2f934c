using strange.extensions.signal.impl;

/**
 * Signals that level timer has changed
 * */
public class LevelTimerUpdated: Signal<int>
{
}
