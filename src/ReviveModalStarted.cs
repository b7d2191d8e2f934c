/*
 * StrangeIoC signal passing a ReasonForRevive, a float and a bool, in order.
 */
using strange.extensions.signal.impl;

public class ReviveModalStarted : Signal<ModalPopupRevive.ReasonForRevive, float, bool>
{
}
