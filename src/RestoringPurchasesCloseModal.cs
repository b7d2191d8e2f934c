using strange.extensions.signal.impl;

/**
 * Close restore purchase modal after the restore purchase done
 * */
public class RestoringPurchasesCloseModal : Signal
{
}
