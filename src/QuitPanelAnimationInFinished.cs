using strange.extensions.signal.impl;

/**
 * quit panel animation open finished
 * */
public class QuitPanelAnimationInFinished: Signal
{
    
}
