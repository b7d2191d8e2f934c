// Keeps active only the group of animated objects that belongs to the clip now playing, so the
// others cost nothing; it registers itself with the running game.
using System.Collections.Generic;
using UnityEngine;

public class AnimationGroupOptimizer : MonoBehaviour
{
    /// <summary>
    /// One object per clip, named after the clip it animates.
    /// </summary>
    public List<GameObject> groups = new List<GameObject>();

    void Start()
    {
        if (Game.game != null)
        {
            Game.game.AddAnimationGroupOptimizer(this);
        }
    }

    public void Toggle(string clipName)
    {
        foreach (GameObject group in groups)
        {
            group.SetActive(group.name == clipName);
        }
    }
}
