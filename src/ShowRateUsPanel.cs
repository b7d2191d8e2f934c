using strange.extensions.signal.impl;

/**
 * This signal commands the app to show the rate us modal, and says the price in currency
 * */
public class ShowRateUsPanel: Signal<int>
{
}
