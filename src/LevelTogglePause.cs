using strange.extensions.signal.impl;

/**
 * Switch pause state
 * */
public class LevelTogglePause : Signal<bool>
{    
}
