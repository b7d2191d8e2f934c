/*
 * Toggles a room's door between opened and closed objects, starting closed; Awake disables the
 * component itself, leaving only its object references and the two door methods in use.
 */
using UnityEngine;

public class Room : MonoBehaviour {
	public GameObject openedDoor;
	public GameObject closedDoor;

	public Transform watcherPosition;
	public Transform principalPosition;

	public GameObject disgustingFood;

	void Awake()
	{
		openedDoor.SetActive(false);
		closedDoor.SetActive(true);
		// Only the component is turned off, so the door methods still work when called from other
		// code.
		this.enabled = false;
	}

	public void OpenDoor()
	{
		closedDoor.SetActive(false);
		openedDoor.SetActive(true);
	}

	public void CloseDoor()
	{
		closedDoor.SetActive(true);
		openedDoor.SetActive(false);
	}

}
