using strange.extensions.signal.impl;

/**
 * Open modal popup animation finished
 * */
public class MessagesPopupAnimationInFinished : Signal
{
}
