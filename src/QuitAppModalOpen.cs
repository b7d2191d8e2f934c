using strange.extensions.signal.impl;

/**
 * open quit app submodal
 * */
public class QuitAppModalOpen: Signal
{
}
