using strange.extensions.signal.impl;
/**
 * pause submodal open animation finished
 * */
public class PausePanelAnimationInFinished: Signal
{
    
}
