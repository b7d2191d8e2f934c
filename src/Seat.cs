using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Links a patron to its visual, the stand-up and sitting spots, and an optional pickup.
/// </summary>
public class Seat : MonoBehaviour {
    public Patron patron;
	public Transform visual;

	///<summary>
	/// List of spots where the patron can ask for food
	/// and where the food will show
	///</summary>
	public List<Transform> hotSpots;
	
	public Transform standupSpot;
	public Transform sittingSpot;
	
	/// <summary>
	/// Marks whether the pickup field is in use.
	/// </summary>
	public bool hasPickup = false;
	public Pickup pickup;
	
}
