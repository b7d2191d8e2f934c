using strange.extensions.signal.impl;

/**
 * Patron started warning the player they are about to anger
 * */
public class PatronStartedBlinking: Signal<Patron>
{
}
