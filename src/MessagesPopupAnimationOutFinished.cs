using strange.extensions.signal.impl;

/**
 * open modal close animation finished
 * */
public class MessagesPopupAnimationOutFinished : Signal
{
}
