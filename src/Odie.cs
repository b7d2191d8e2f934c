/*
 * Runs a character along a fixed line in the scene for the ODIE powerup. On start it goes from the
 * start point to the watcher point, then dispatches odieArrived and plays distract. On finish it
 * jumps to the watcher point and runs to the end point, then sits. Start subscribes to the two
 * powerup signals and OnDestroy unsubscribes them. Update does the movement while direction is
 * nonzero.
 */
using System;
using UnityEngine;
using TabTale;

public class Odie : GameView
{
	public Animator animator;
	public float runSpeed = 1.0f;

	private Vector3 startPosition = new Vector3(10.0f, 12.05f, 95.08f);
	private Vector3 watcherPosition = new Vector3(0.7f, 12.05f, 95.08f);
	private Vector3 endPosition =  new Vector3(-10.0f, 12.05f, 95.08f);
	[Inject] public PowerUpStarted powerUpStarted { get; set; }

	[Inject] public PowerUpFinished powerUpFinished { get; set; }
	
	[Inject] public OdieArrived odieArrived { get; set; }

	private float step;
	/// <summary>
	/// 1 means heading to the watcher point, -1 heading to the end point, 0 idle.
	/// </summary>
	private float direction;
	private Vector3 desiredPosition;

	protected override void Start()
	{
		base.Start();
		powerUpStarted.AddListener(OnPowerStart);
		powerUpFinished.AddListener(OnPowerEnd);
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		powerUpStarted.RemoveListener(OnPowerStart);
		powerUpFinished.RemoveListener(OnPowerEnd);
	}
	
	private void OnPowerStart(Powerup power)
	{
		if (power.powerType == PowerupConfigData.Type.ODIE)
		{
			transform.position = startPosition;
			desiredPosition = watcherPosition;
			animator.SetTrigger("run");
			direction = 1.0f;
		}
	}

	private void OnPowerEnd(Powerup power)
	{
		if (power.powerType == PowerupConfigData.Type.ODIE)
		{
			desiredPosition = endPosition;
			// Snapping to the watcher point makes the exit run start there even if the entry run
			// had not finished.
			transform.position = watcherPosition;
			animator.SetTrigger("nodistract");
			direction = -1.0f;
		}
		
	}
		
	private void Update()
	{
		if (direction != 0.0f)
		{
			step = runSpeed * Time.deltaTime;
			// MoveTowards never overshoots, so the position reaches the target exactly and the
			// zero-distance check below can succeed. With runSpeed 1, the 9.3-unit entry run from
			// x 10 to x 0.7 takes about 9.3 seconds.
			transform.position = Vector3.MoveTowards(transform.position, desiredPosition, step);

			if (Vector3.Distance(transform.position, desiredPosition) == 0.0f)
			{
				if (direction == 1.0f)
				{
					odieArrived.Dispatch();
					animator.SetTrigger("distract");
				}
				if (direction == -1.0f)
				{
					animator.SetTrigger("sit");
				}
				// Resetting to 0 stops further movement and keeps the arrival actions from firing
				// again on later frames.
				direction = 0.0f;
			}
		}
	}
}
