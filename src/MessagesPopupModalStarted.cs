using strange.extensions.signal.impl;

/**
 * Open modal popup with a list of messages
 * */
public class MessagesPopupModalStarted : Signal
{
}
