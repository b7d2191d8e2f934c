using strange.extensions.signal.impl;
/**
 * Signal to notify other components that someone dropped currency on the level
 * */
public class LevelDropSoftCurrency : Signal<Patron, int>
{
}
