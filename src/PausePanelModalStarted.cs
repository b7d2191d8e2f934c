using strange.extensions.signal.impl;
/**
 *  pause submodal open
 * */
public class PausePanelModalStarted: Signal
{
}
