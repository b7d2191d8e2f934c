/*
 * Payload-free StrangeIoC signal; listeners run with no arguments.
 */
using strange.extensions.signal.impl;

public class TomDanceEnded : Signal
{
}
