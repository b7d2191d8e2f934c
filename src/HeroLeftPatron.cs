using strange.extensions.signal.impl;

/**
 * Hero signaled it wants to leave patron
 * */
public class HeroLeftPatron: Signal<Patron>
{
}
