/*
 * StrangeIoC signal passing a ReasonForRevive, then a float, then a bool.
 */
using strange.extensions.signal.impl;

public class ReviveStart : Signal<ModalPopupRevive.ReasonForRevive, float, bool>
{
}
