/*
 * Payload-free StrangeIoC signal; Dispatch notifies listeners without data.
 */
using strange.extensions.signal.impl;


public class RefreshMessagesUI : Signal
{
}
