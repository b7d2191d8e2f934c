using strange.extensions.signal.impl;

/**
 * fired when GetMoreLives open 
 * */
public class GetMoreLivesPopupModalStarted: Signal
{
}
