using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;

/**
 * quit submodal close animation finished
 * */
public class QuitPanelAnimationOutFinished: Signal
{
}
