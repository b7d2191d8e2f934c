using strange.extensions.signal.impl;

/**
 * Hero needs to teleport and has moved to the new position in the table.
 * */
public class TeleportationSucceeded: Signal<Patron, Seat>
{
}
