using strange.extensions.signal.impl;

/**
 * Dispatched when collected confirms that user has got currency and state is needed to be refreshed
 * */
public class CurrencyStateChanged : Signal
{
}
