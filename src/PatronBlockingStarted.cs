using strange.extensions.signal.impl;

/**
 * Patron got ready to block the Hero
 * */
public class PatronBlockingStarted: Signal<Patron>
{
}
