using UnityEngine;

public class TomTutorialZPositioner : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Runs after all Update movement, so z is forced to -50 every frame whatever else set it.
	/// </summary>
	void LateUpdate(){
		transform.position = new Vector3 (transform.position.x, transform.position.y, -50);
	}
}
