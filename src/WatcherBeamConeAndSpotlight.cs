// One of a watcher's beams (normal or alert): the cone that catches the hero and the spotlight at its end.
using UnityEngine;

public class WatcherBeamConeAndSpotlight : MonoBehaviour
{
    public WatcherBeamCone cone;
    public Transform spotlight;
}
