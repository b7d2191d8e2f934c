/*
 * StrangeIoC signal that passes a single float to its listeners.
 */
using strange.extensions.signal.impl;

public class TomDanceUpdate : Signal<float>
{
}
