using strange.extensions.signal.impl;
/**
 * popup fot ask to buy lives
 * */
public class AskForLivesPopupModalStarted : Signal
{
}
