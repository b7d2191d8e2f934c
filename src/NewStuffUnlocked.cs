using strange.extensions.signal.impl;

/**
 * A stuff was unlocked to use if equipable or currency. 
 * */
public class NewStuffUnlocked : Signal<string>
{
}
