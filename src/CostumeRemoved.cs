using strange.extensions.signal.impl;
/**
 * The hero stopped wearing the costume
 * */
public class CostumeRemoved: Signal<Costume>
{
}
