using strange.extensions.signal.impl;

/**
 * open modal popup to show the message
 * */
public class ReadMessagePopupModalStarted : Signal<string>
{
}
