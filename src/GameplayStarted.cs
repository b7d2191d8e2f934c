using strange.extensions.signal.impl;

/**
 * Briefing Has Finished
 * */
public class GameplayStarted: Signal
{
}
