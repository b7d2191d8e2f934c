// Stand-in for the PolyNav plug-in's agent (PolyNavAgent): moves its transform in a straight line toward the goal at maxSpeed over frames
// and calls back with true once within stoppingDistance (at once when already there).
using System;
using UnityEngine;

public class PolyNavAgent : MonoBehaviour
{
    public float maxSpeed = 3.5f;
    public float stoppingDistance = 0.1f;

    private bool hasGoal;
    private Vector2 goal;
    private Action<bool> reachedCallback;

    public Vector2 position
    {
        get { return transform.position; }
    }

    /// <summary>Returns whether a path was found; a straight line always is.</summary>
    public bool SetDestination(Vector2 goal, Action<bool> callback = null)
    {
        this.goal = goal;
        reachedCallback = callback;
        hasGoal = true;
        if (Vector2.Distance(position, goal) <= stoppingDistance)
        {
            Arrive();
        }
        return true;
    }

    public void Stop()
    {
        hasGoal = false;
        reachedCallback = null;
    }

    private void Update()
    {
        if (!hasGoal)
        {
            return;
        }
        Vector2 toGoal = goal - position;
        float distance = toGoal.magnitude;
        float step = maxSpeed * Time.deltaTime;
        Vector2 next = step >= distance ? goal : position + toGoal / distance * step;
        transform.position = new Vector3(next.x, next.y, transform.position.z);
        if (Vector2.Distance(next, goal) <= stoppingDistance)
        {
            Arrive();
        }
    }

    private void Arrive()
    {
        Action<bool> callback = reachedCallback;
        hasGoal = false;
        reachedCallback = null;
        if (callback != null)
        {
            callback(true);
        }
    }
}
