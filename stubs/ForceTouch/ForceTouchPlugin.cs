// Stand-in for the ForceTouch plug-in: this device has no force touch, and a touch's force is its pressure as the input stand-in reports it.
using UnityEngine;

public static class ForceTouchPlugin
{
    public static bool SupportsForceTouch()
    {
        return false;
    }

    public static float GetForce(this Touch touch)
    {
        return touch.pressure;
    }

    public static float GetMaxForce(this Touch touch)
    {
        return touch.maximumPossiblePressure;
    }
}
