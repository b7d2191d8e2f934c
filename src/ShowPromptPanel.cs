/*
 * StrangeIoC signal that hands one int argument to listeners.
 */
using strange.extensions.signal.impl;

public class ShowPromptPanel : Signal<int>
{
}
