/*
 * StrangeIoC signal that passes one LevelConfigData to its listeners.
 */
using strange.extensions.signal.impl;

public class SetupTutorialInLevel: Signal<LevelConfigData>
{
}
