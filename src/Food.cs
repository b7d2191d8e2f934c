/*
 * Moves a thrown food piece along an arc toward a destination, then either removes it as eaten or
 * lets it fall and splat. StartFlyingTo records the start and end points and resets the flight
 * state. Update turns elapsed time into a fraction t of the hero's eating-clip length and places
 * the piece on a sine-shaped arc while t is at most 1. When the arc ends, it decides once whether
 * the piece missed; a missed piece keeps falling until it drops below floorY and Splat spawns a
 * particle effect. The object destroys itself after the gulp branch, or once the splat particles
 * have stopped.
 */
using UnityEngine;
using System;
using TabTale;

public class Food : GameView
{
	
	Vector3 startPos;
	Vector3 endPos;
	Quaternion angularSpeed;

	float maxFlightTime;
	float midTime;
	float timeSinceLaunch;
	float currentY;
	float floorY;
	float currentSpeed;
	float lastY;
    private float maxHeight = 5f;
    private float startSpeed = 0.1f;
    private float acceleration = 0.00001f;
	bool arcEnded = false;
	bool missedMouth = false;

	private static float startZOffsetToPatron = 5f;
	float destZ;

	[Inject]
	public SoundManager soundManager { get; set; }

	// Use this for initialization
	void Start ()
	{
		base.Start();
		
		// Flight duration equals the eating clip length in seconds, so t in Update reaches 1
		// exactly that long after launch.
		maxFlightTime = Game.game.hero.eatingAnimationClip.length;
		float CalculatedTimeToTopOfArch = maxFlightTime/2;
        acceleration = startSpeed / CalculatedTimeToTopOfArch;
		DevDebug.Log ("START SPEED: " + startSpeed);

	}
	
	public void StartFlyingTo(Vector3 destPos, float floorY, float destZ)
	{
		DevDebug.Log("START FLYING TO: " + destPos.ToString() + " floorY: " + floorY);
		// The arc starts 5 units further along z than the piece's current position.
		startPos = new Vector3 (gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z + startZOffsetToPatron);
		this.floorY = floorY;
		this.destZ = destZ;
		currentY = 0;
		lastY = 0;
		currentSpeed = startSpeed;
		endPos = destPos;
		timeSinceLaunch = 0;
		angularSpeed = new Quaternion();
		// Spin is 5 to 8 degrees per frame, not per second, so its speed depends on frame rate;
		// the sign opposes horizontal travel, so a destination to the right gives a negative z
		// rotation.
		float spinDegreesPerFrame = UnityEngine.Random.Range(5f,8f);
		float sign = destPos.x > startPos.x ? -1 : 1;
		angularSpeed.eulerAngles = new Vector3(0, 0, sign*spinDegreesPerFrame);
		missedMouth = false;
		arcEnded = false;		
	}
	
	// Update is called once per frame
	void Update ()
	{
		timeSinceLaunch += Time.deltaTime;
		float t = timeSinceLaunch/maxFlightTime;
		
		// The eaten-or-missed decision is made only on the first frame past t = 1; the piece
		// counts as eaten only if the hero is feeding, standing or has won and this piece is the
		// hero's active food piece.
		if(t > 1 && !arcEnded)
		{
			arcEnded = true;
			bool patronEating = Game.game.hero.isFeeding () || Game.game.hero.isStanding () || Game.game.hero.hasWon ();
			missedMouth = !(patronEating && gameObject.transform == Game.game.hero.activeFoodPiece);
		}
		
		bool delete = false;
		// A null particle system means no splat has happened yet, so the piece is still moving;
		// after a splat, the piece only waits for the effect to stop.
		if (splatParticleSystem == null) 
		{
			if (t <= 1 || missedMouth) 
			{
				if (t <= 1) {
					// Height is 0 at t = 0 and t = 1 and peaks at maxHeight at t = 0.5; for
					// example, t = 0.25 gives about 3.54.
					currentY = this.maxHeight * Mathf.Sin(t * Mathf.PI);
					gameObject.transform.position = Vector3.Lerp(startPos, endPos, t) + new Vector3 (0, currentY, 0);
					// The per-frame height change is kept so a missed piece can continue at the
					// speed it had when the arc ended, which is downward near t = 1.
					currentSpeed = currentY - lastY;
				} 
				else {
					// After the arc, x and z stay at endPos and only the height keeps changing by
					// the last per-frame delta until the piece passes floorY.
					currentY += currentSpeed;
					gameObject.transform.position = endPos + new Vector3 (0, currentY, 0);
				}
				gameObject.transform.localRotation *= angularSpeed;
				if (gameObject.transform.position.y < floorY) {
					DevDebug.Log("SPLAT!");
					Splat ();
				}
			} else {
				DevDebug.Log("GULP!");
				Gulp ();
				delete = true;
			}
		}
		else if(splatParticleSystem.isStopped)
		{
			delete = true;
		}
		
		if(delete)
		{
			GameObject.Destroy(this.gameObject);
		}
		// lastY must be updated every frame so the next frame's currentSpeed is a one-frame
		// difference.
		lastY = currentY;
	}

	private ParticleSystem splatParticleSystem;
	private void Splat()
	{
		// During end animations no effect is created, so splatParticleSystem stays null and the
		// piece keeps falling, calling Splat again on each frame below floorY.
		if(Game.game.state == Game.State.PLAYING_END_ANIMATIONS)
		{
			return;
		}
		//SPLAT SOUND FILE FOR THIS GAME
		soundManager.PlaySound( CustomSoundMapping.Map.FoodSplat , SoundLayer.Main, false);
		// Random.Range with int bounds excludes the upper bound, so any prefab in the list can be
		// picked.
		Transform splatFXPrefabs = Game.game.foodSplatFXPrefabs [UnityEngine.Random.Range (0, Game.game.foodSplatFXPrefabs.Count)];
		Transform splatFX = Instantiate (splatFXPrefabs);
		splatParticleSystem = splatFX.GetComponent<ParticleSystem>();
		splatFX.parent = gameObject.transform;
		// The effect sits 0.1 in front of destZ rather than at the piece's own z.
		splatFX.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, destZ - 0.1f);
		// Random horizontal flip: the range is mostly positive, so the scale is +1 about 10 times
		// in 11 and -1 otherwise.
		splatFX.localScale = new Vector3 (Mathf.Sign (UnityEngine.Random.Range (-0.1f, 1)), 1, 1);

		//hide piece

		for (int i = 0; i < gameObject.transform.childCount; i++) 
		{
			Transform child = gameObject.transform.GetChild(i);
			if(child.GetComponent<ParticleSystem>() == null)
			{
				child.GetComponent<Renderer>().enabled = false;
			}
		}
		
	}
	
	private void Gulp()
	{
	}
}
