/*
 * Base for items placed on a seat, kept for stayDuration seconds, two by default.
 */
using UnityEngine;

public class Pickup : TabTale.GameView {
	public Seat seat;
	public bool isBlinking;
	public string pickupType;
	public float stayDuration = 2f;
	
	protected override void Start () {
		base.Start();
	}

	public virtual void Kill(){
		Debug.LogError("PICK KILL");
	}

}
