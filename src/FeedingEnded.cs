using strange.extensions.signal.impl;
/**
 * feeding series ended
 * If fully true (second parameter), If false means Hero left
 * */
public class FeedingEnded: Signal<Patron, bool>
{
}
