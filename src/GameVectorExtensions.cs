/*
 * Turns a vector's y into a z-only offset: y=2 gives (0,0,10).
 */
using UnityEngine;

public static class GameVectorExtensions
{
    public static Vector3 GameZOffset(this Vector3 v)
    {
        return new Vector3(0,0,v.y * 5f);
    }
}
