/// <summary>
/// Plain mutable record of one hero's state, seats, patron and eating-animation flag.
/// </summary>
public class HeroData {
    public State state;
    public Seat startSeat;
    public Seat seat;
	public Patron patron;
    public bool eatingAnimTriggered = false;

    public enum State {HYBERNATED, SITTING, WALKING, FEEDING, STANDING, FAILED, WON};
}
