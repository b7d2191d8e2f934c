using strange.extensions.signal.impl;

/**
 * close modal settings animation
 * */
public class SettingsPopupAnimationOutFinished: Signal
{
}
