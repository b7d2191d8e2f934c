/*
 * StrangeIoC signal that passes one LevelData object to its listeners.
 */
using TabTale;
using strange.extensions.signal.impl;

public class LevelInitialized: Signal<LevelData>
{
}
