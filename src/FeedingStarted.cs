using strange.extensions.signal.impl;

/**
 * patron is being fed
 * */
public class FeedingStarted: Signal<Patron>
{
}
