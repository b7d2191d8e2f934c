using strange.extensions.signal.impl;

/**
 * prompt submodal close animation finished
 * */
public class PromptAnimationOutFinished: Signal
{
    
}
