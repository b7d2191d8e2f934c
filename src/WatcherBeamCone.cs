// The cone of a watcher's beam: while the beam is active, a hero inside its trigger collider is hit.
using UnityEngine;

public class WatcherBeamCone : MonoBehaviour
{
    public bool beamActive;

    void OnTriggerEnter2D(Collider2D other)
    {
        HitHero(other);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        HitHero(other);
    }

    private void HitHero(Collider2D other)
    {
        if (!beamActive)
        {
            return;
        }
        Hero hero = other.GetComponentInParent<Hero>();
        if (hero != null)
        {
            hero.ReactToBeamHit();
        }
    }
}
