using strange.extensions.signal.impl;

/**
 * Open modal settings animation
 * */
public class SettingsPopupAnimationInFinished: Signal
{
}
