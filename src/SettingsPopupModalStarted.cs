using strange.extensions.signal.impl;

/**
 * Open modal with settings
 * */
public class SettingsPopupModalStarted: Signal
{
}
