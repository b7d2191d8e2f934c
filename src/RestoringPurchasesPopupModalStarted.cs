using strange.extensions.signal.impl;

/**
 * First step for modal restoring is getting the check if the user had purchase anything already. This signal board that.
 *
 * Dispatched from: RestoringPurchasesMediator
 * Executed in: 30. RestorePurchasesCommand
 * */
public class RestoringPurchasesPopupModalStarted : Signal
{
}
