/*
 * Argument-less StrangeIoC signal whose Dispatch notifies listeners without data.
 */
using strange.extensions.signal.impl;

public class GameObjectReferencesValid : Signal
{

}
