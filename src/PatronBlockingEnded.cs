using strange.extensions.signal.impl;
/**
 * Patron got back to papa
 * */
public class PatronBlockingEnded: Signal<Patron>
{
}
