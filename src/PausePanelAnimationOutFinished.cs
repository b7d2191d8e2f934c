using strange.extensions.signal.impl;
/**
 * pause submodal close animation finished
 * */
public class PausePanelAnimationOutFinished: Signal
{
    
}
