using strange.extensions.signal.impl;

/**
 * Says that the restore purchase button has been clicked
 * */
public class RestorePurchaseClicked : Signal
{
}
