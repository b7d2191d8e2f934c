/*
 * Removes a seat pickup after stayDuration seconds or on Kill, clearing the seat's links and
 * deactivating the object.
 */
using UnityEngine;

public class PickupPoolObject : Pickup {

	void OnEnable(){
		base.OnEnable();
		// stayDuration is read at each enable, so a change takes effect from the next activation.
		Invoke("Destroy", stayDuration);
	}

	void Destroy(){
		seat.hasPickup = false;
		seat.pickup = null;
		seat = null;
		gameObject.SetActive(false);
	}

	public override void Kill(){
		CancelInvoke("Destroy");
		Destroy();
	}

	void OnDisable(){
		base.OnDisable();
		// Cancelling here stops a pending removal from firing after the object has been disabled
		// by other code.
		CancelInvoke("Destroy");
	}
}
