/*
 * StrangeIoC signal that hands one LevelStation to its listeners.
 */
using strange.extensions.signal.impl;

public class OpenPreLevelPopup : Signal<LevelStation>
{
}
