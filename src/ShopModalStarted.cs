/*
 * StrangeIoC signal passing a ModalPopupShop.ShopTabs value and then a string.
 */
using strange.extensions.signal.impl;

public class ShopModalStarted: Signal<ModalPopupShop.ShopTabs, string>
{
}
