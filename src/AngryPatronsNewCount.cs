/*
 * StrangeIoC signal that passes a single int to its listeners when dispatched.
 */
using strange.extensions.signal.impl;

public class AngryPatronsNewCount : Signal<int>
{
}
