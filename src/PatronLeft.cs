using strange.extensions.signal.impl;

/**
 * The patron left the screen after the Hero Left it
 * */
public class PatronLeft: Signal<Patron>
{
}
