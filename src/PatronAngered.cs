using strange.extensions.signal.impl;

/**
 * The Hero is close enough to the patron to harm him. Is it hunger or touch time that is enough to reach anger state
 * */
public class PatronAngered: Signal<Patron>
{
}
