using strange.extensions.signal.impl;

/**
 * start end screen popup
 * */
public class ShowEndScreen : Signal<Game.LevelEndCause>
{
}
