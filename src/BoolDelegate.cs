// A check that answers yes or no, e.g. whether the current game mode's level requirements are met.
public delegate bool BoolDelegate();
