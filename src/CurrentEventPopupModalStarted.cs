/*
 * StrangeIoC signal carrying nothing; listeners run with no parameters.
 */
using strange.extensions.signal.impl;

public class CurrentEventPopupModalStarted : Signal
{
}
