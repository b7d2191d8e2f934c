/*
 * StrangeIoC signal that passes a single bool to its listeners.
 */
using strange.extensions.signal.impl;

public class LevelWon: Signal<bool>
{
}
