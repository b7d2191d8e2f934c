using strange.extensions.signal.impl;

/**
 *  prompt submodal open
 * */
public class PromptModalStarted: Signal<bool, bool>
{
}
