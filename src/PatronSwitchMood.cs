/*
 * StrangeIoC signal passing a PatronConfigData.Mood and then a Patron.
 */
using strange.extensions.signal.impl;

public class PatronSwitchMood: Signal<PatronConfigData.Mood, Patron>
{
}
