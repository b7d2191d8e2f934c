using strange.extensions.signal.impl;

/**
 * close submodal animation ended
 * */
public class EndScreenAnimationOutFinished: Signal
{
    
}
