using strange.extensions.signal.impl;

/**
 * Signals that current score (first param) and total score (second param) has changed
 * */
public class ScoreChanged: Signal<int, int>
{
}
