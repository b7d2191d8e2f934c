/*
 * A pickup carrying a power type, weight, renderers and a duration, seven by default.
 */
using UnityEngine;

public class Powerup : Pickup {
	
	public PowerupConfigData.Type powerType;
	public float weight;
	public Renderer bodyR;
	public Renderer shadowR;
	public float duration = 7;
	public Renderer glitter;

	void Start () {
		base.Start();
	}
}
