using UnityEngine;

/**
 * The ExecuteInEditMode attribute causes this script to execute in edit mode,
 * so the inspector is responsive and always shows updated values.
 **/
[ExecuteInEditMode]
public class LevelDesignerRoot : MonoBehaviour 
{
    private int layerMask = 0;

    public Vector3 mousePos = Vector3.zero;
    public float gridStep = 0.25f;

    public float maxZ = 1.0f;
    
    /// <summary>
    /// Like the layout picker, but it hits only TouchAreas colliders.
    /// </summary>
    public GameObject PickObjectUnderMouse()
    {
        if (layerMask == 0)
        {
            // The mask is built once, and & 31 keeps the shift within int bits.
            layerMask |= (1 << (LayerMask.NameToLayer("TouchAreas") & 31));
        }
        Vector3 rayOrigin = mousePos;
        rayOrigin.z = -100;
        // A zero direction returns the collider under the point; z is ignored.
        RaycastHit2D hit2D = Physics2D.Raycast(rayOrigin, Vector2.zero, 10000, layerMask);
        if (hit2D.collider != null) {
            return hit2D.collider.gameObject;
        }
        return null;
    }
    
    public void SetMousePositionFromPosition(Vector3 position)
    {
        mousePos = position;
    }
}
