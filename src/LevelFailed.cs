using strange.extensions.signal.impl;

/**
 * Event signaling level has failed. The parameter is the cause of the level end
 * */
public class LevelFailed: Signal<Game.LevelEndCause>
{
}
