using strange.extensions.signal.impl;

/**
 * created submodal with panels for end screen
 * (should have Lose and Win panels, but opens only Lose now - we are waiting for design)
 * */
public class EndScreenModalStarted: Signal<Game.LevelEndCause>
{
}
