using strange.extensions.signal.impl;

/**
 * Open submodal animation ended 
 * */
public class EndScreenAnimationInFinished: Signal
{
}
