/*
 * Argument-less StrangeIoC signal whose Dispatch invokes listeners with no data.
 */
using strange.extensions.signal.impl;

public class LevelRestart: Signal
{
}
