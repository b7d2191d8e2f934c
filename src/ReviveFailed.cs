/*
 * StrangeIoC signal passing one ModalPopupRevive.ReasonForRevive value to listeners.
 */
using strange.extensions.signal.impl;

public class ReviveFailed : Signal<ModalPopupRevive.ReasonForRevive>
{
}
