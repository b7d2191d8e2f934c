/*
 * Edit-mode helper that holds one scene object as a brush, keeps it snapped to a grid inside the
 * left, right, lower and upper limits, and finds objects under a point. SetBrush takes a new
 * object and SetMoveMode takes an existing one; both disable its colliders and record its Table
 * and extents, which SetBrushPositionFromPosition then uses to clamp and snap each pointer
 * position. GetPlacementPosition reads the result, SetNormalMode hands a moved object back with
 * colliders on, and ClearBrush or OnDestroy destroy a held brush.
 */
using UnityEngine;

/**
 * The ExecuteInEditMode attribute causes this script to execute in edit mode,
 * so the inspector is responsive and always shows updated values.
 **/
[ExecuteInEditMode]
public class LayoutDesignerRoot : MonoBehaviour 
{
    /// <summary>
    /// Backing field for the held object; null means no brush is held.
    /// </summary>
    GameObject _brush = null;
    public GameObject brush
    {
        get { return _brush; }
        set
        {

        }
    }
    public Table table = null;
    public BrushMode brushMode = BrushMode.OBSTACLE;
    public string itemName = string.Empty;
    public string variationName = string.Empty;
    public bool isMoveMode = false;
    /// <summary>
    /// Zero means the mask is not built yet; PickObjectUnderMouse fills it once on its first call.
    /// </summary>
    private int layerMask = 0;
    /// <summary>
    /// Built lazily the same way, but holds only the Obstacles layer, for the touch-area overlap
    /// test.
    /// </summary>
    private int brushPositionLayerMask = 0;

    /// <summary>
    /// Last position written to the brush by SetBrushPositionFromPosition.
    /// </summary>
    public Vector3 brushPos = Vector3.zero;
    /// <summary>
    /// Half-size of the brush's own collider, read before it is disabled; zero when it has none or
    /// after SetNormalMode.
    /// </summary>
    public Vector3 brushExtents = Vector3.zero;
    /// <summary>
    /// World-space edges the brush is kept inside.
    /// </summary>
    [Header("Limits")]
    public float leftLimit = -5.25f;
    public float rightLimit = 5.25f;
    public float upperLimit = 11.45f;
    public float lowerLimit = 0.45f;

    /// <summary>
    /// Last point passed to SetBrushPositionFromPosition; PickObjectUnderMouse tests at this point.
    /// </summary>
    public Vector3 mousePos = Vector3.zero;
    public float gridStep = 0.25f;

    public float maxZ = 1.0f;
    
    /// <summary>
    /// DestroyImmediate is used because this component also runs in edit mode, where deferred
    /// Destroy is not allowed.
    /// </summary>
    void OnDestroy()
    {
        if (_brush != null)
        {
            DestroyImmediate(_brush);
        }
    }
    
    public GameObject PickObjectUnderMouse()
    {
        if (layerMask == 0)
        {
            layerMask |= (1 << (LayerMask.NameToLayer("Obstacles") & 31));
            layerMask |= (1 << (LayerMask.NameToLayer("TouchAreas") & 31));
            layerMask |= (1 << (LayerMask.NameToLayer("Decorations") & 31));
        }
        Vector3 rayOrigin = mousePos;
        rayOrigin.z = -100;
        // A zero direction makes this a point test that returns a collider on the Obstacles,
        // TouchAreas or Decorations layers containing the point.
        RaycastHit2D hit2D = Physics2D.Raycast(rayOrigin, Vector2.zero, 10000, layerMask);
        if (hit2D.collider != null) {
            return hit2D.collider.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Destroys any held brush and resets table and the names; brushMode and isMoveMode are left
    /// unchanged.
    /// </summary>
    public void ClearBrush()
    {
        if (_brush != null)
        {
            DestroyImmediate(_brush);
            _brush = null;
        }
        table = null;
        itemName = string.Empty;
        variationName = string.Empty;
    }
    
    public void SetMoveMode(GameObject brush)
    {
        // A brush held in move mode is released first; ClearBrush then destroys any other brush
        // held before this object is assigned.
        SetNormalMode();
        ClearBrush();
        _brush = brush;
        isMoveMode = true;
        if (brush != null)
        {
            // A layer matching none of the three leaves brushMode at its current value.
            if (brush.layer == LayerMask.NameToLayer("Obstacles"))
                brushMode = BrushMode.OBSTACLE;
            else if (brush.layer == LayerMask.NameToLayer("TouchAreas"))
                brushMode = BrushMode.TOUCH_AREA;
            else if (brush.layer == LayerMask.NameToLayer("Decorations"))
                brushMode = BrushMode.DECORATION;

            // Extents are read while the collider is still enabled; it and all child colliders are
            // then disabled so the held object does not catch its own pick and overlap queries.
            Collider2D _collider = _brush.GetComponent<Collider2D>();
            brushExtents = Vector3.zero;
            if (_collider != null)
            {
                brushExtents = _collider.bounds.extents;
                _collider.enabled = false;
            }
            Collider2D[] childrenColliders = _brush.GetComponentsInChildren<Collider2D>();
            foreach (var collider in childrenColliders)
            {
                collider.enabled = false;
            }

            table = brush.GetComponent<Table>();
        }
    }

    /// <summary>
    /// Acts only in move mode: re-enables the moved object's colliders and releases it without
    /// destroying it, so a later ClearBrush leaves it in the scene, and brushMode returns to
    /// OBSTACLE.
    /// </summary>
    public void SetNormalMode()
    {
        if (!isMoveMode)
            return;
        if (_brush != null)
        {
            Collider2D _collider = _brush.GetComponent<Collider2D>();
            brushExtents = Vector3.zero;
            if (_collider != null)
            {
                _collider.enabled = true;
            }
            Collider2D[] childrenColliders = _brush.GetComponentsInChildren<Collider2D>();
            foreach (var collider in childrenColliders)
            {
                collider.enabled = true;
            }
        }

        _brush = null;
        isMoveMode = false;
        brushMode = BrushMode.OBSTACLE;
    }

    public void SetBrush(GameObject brush, string itemName, string variationName, LayoutConfigData layout, BrushMode brushMode)
    {
        ClearBrush();
        _brush = brush;
        this.itemName = itemName;
        this.variationName = variationName;
        
        Collider2D _collider = _brush.GetComponent<Collider2D>();
        brushExtents = Vector3.zero;
        if (_collider != null)
        {
            brushExtents = _collider.bounds.extents;
            _collider.enabled = false;
        }
        Collider2D[] childrenColliders = _brush.GetComponentsInChildren<Collider2D>();
        foreach (var collider in childrenColliders)
        {
            collider.enabled = false;
        }

        // brushMode comes straight from the caller here, the only shown path that can set
        // SAFE_ZONE.
        this.brushMode = brushMode;

        table = brush.GetComponent<Table>();
    }

    /// <summary>
    /// Clamps and snaps a pointer position into the limits and writes it to the brush; with no
    /// brush only mousePos changes.
    /// </summary>
    public void SetBrushPositionFromPosition(Vector3 position)
    {
        if (brushPositionLayerMask == 0)
        {
            brushPositionLayerMask |= (1 << (LayerMask.NameToLayer("Obstacles") & 31));
        }
        mousePos = position;
        if (_brush != null)
        {
            Vector3 vec = position;
            // z is always reset to 0, whatever the input.
            vec.z = 0;

            if (table != null)
            {
                // The brush is moved first so the Table's bound locators report the candidate
                // position before the limits are checked.
                _brush.transform.position = vec;
                float deltaX = 0;
                // Example with leftLimit -5.25: a left locator at -5.5 gives deltaX 0.25 and the
                // brush shifts right; if both sides are out, the right-side correction wins.
                if (table.leftBoundLocator.position.x < leftLimit)
                {
                    deltaX = leftLimit - table.leftBoundLocator.position.x;
                }
                if (table.rightBoundLocator.position.x > rightLimit)
                {
                    deltaX = rightLimit - table.rightBoundLocator.position.x;
                }
                vec.x += deltaX;
                // Snapping only happens when no correction was needed, so a clamped edge stays
                // exactly on its limit; the int cast truncates toward zero, so with gridStep 0.25,
                // 1.3 becomes 1.25 and -1.3 becomes -1.25.
                if (deltaX == 0)
                {
                    vec.x = (int)(vec.x / gridStep) * gridStep;
                }
                float deltaY = 0;
                if (table.lowerBoundLocator.position.y < lowerLimit)
                {
                    deltaY = lowerLimit - table.lowerBoundLocator.position.y;
                }
                if (table.upperBoundLocator.position.y > upperLimit)
                {
                    deltaY = upperLimit - table.upperBoundLocator.position.y;
                }
                vec.y += deltaY;
                if (deltaY == 0)
                {
                    vec.y = (int)(vec.y / gridStep) * gridStep;
                }
            }
            else
            {
                // Without a Table, x is kept half the collider width inside each side, and y
                // ranges from lowerLimit up to upperLimit minus twice the half-height; e.g.
                // extents.x 0.5 and x -6 clamp to -4.75, already on the 0.25 grid.
                if (vec.x < leftLimit + brushExtents.x)
                    vec.x = leftLimit + brushExtents.x;
                if (vec.x > rightLimit - brushExtents.x)
                    vec.x = rightLimit - brushExtents.x;
                vec.x = (int)(vec.x / gridStep) * gridStep;
                if (vec.y < lowerLimit)
                    vec.y = lowerLimit;
                if (vec.y > upperLimit - brushExtents.y*2)
                    vec.y = upperLimit - brushExtents.y*2;
                vec.y = (int)(vec.y / gridStep) * gridStep;
            }
            _brush.transform.position = vec;
            brushPos = vec;
            // Touch areas search for an obstacle in a box 1.4 wide and 1.8 tall rising from the
            // brush point, then drop the brush 3 grid steps (0.75 at the default step) below the
            // reference height found.
            if (brushMode == BrushMode.TOUCH_AREA)
            {
                Vector3 bottomLeft = vec;
                bottomLeft.x -= 0.7f;
                Vector3 topRight = vec;
                topRight.x += 0.7f;
                topRight.y += 1.8f;
                var overlapedTouchArea = Physics2D.OverlapArea(bottomLeft, topRight, brushPositionLayerMask);
                if (overlapedTouchArea != null)
                {
                    var areaTable = overlapedTouchArea.gameObject.GetComponent<Table>();
                    if (areaTable != null && areaTable.zOffsetMarkers.Count > 0)
                    {
                        var distance = 100000f;
                        float newYpos = 0;
                        // Chooses the marker nearest the brush by squared distance; with <= a
                        // later marker wins a tie.
                        foreach(var zoffset in areaTable.zOffsetMarkers)
                        {
                            var dist = (zoffset.position - vec).sqrMagnitude;
                            if (dist <= distance)
                            {
                                distance = dist;
                                newYpos = zoffset.position.y;
                            }
                        }

                        // A marker is used only within squared distance 100000; otherwise y stays
                        // as snapped.
                        if (distance < 100000)
                        {
                            vec.y = newYpos - 3 * gridStep;
                        }
                    }
                    else
                    {
                        // An obstacle with no Table or no markers uses its own transform y as the
                        // reference.
                        vec.y = overlapedTouchArea.transform.position.y - 3 * gridStep;
                    }
                    _brush.transform.position = vec;
                    brushPos = vec;
                }
            }
        }
    }

    /// <summary>
    /// Needs a held brush; adds the GameZOffset extension's result for the brush position to that
    /// position.
    /// </summary>
    public Vector3 GetPlacementPosition()
    {
        Vector3 result = _brush.transform.position;
        result = result + result.GameZOffset();
        return result;
    }
    
    /// <summary>
    /// Turns the brush 5 degrees about z per call; the anticlockwise variant subtracts the same
    /// amount.
    /// </summary>
    public void RotateBrushClockwise()
    {
        Vector3 rotation = _brush.transform.localEulerAngles;
        rotation.z += 5;
        _brush.transform.localEulerAngles = rotation;
    }

    public void RotateBrushAntiClockwise()
    {
        Vector3 rotation = _brush.transform.localEulerAngles;
        rotation.z -= 5;
        _brush.transform.localEulerAngles = rotation;
    }

    /// <summary>
    /// SetMoveMode derives only OBSTACLE, TOUCH_AREA or DECORATION from the layer; SAFE_ZONE
    /// arrives only through SetBrush.
    /// </summary>
    public enum BrushMode
    {
        OBSTACLE,
        TOUCH_AREA,
        SAFE_ZONE,
        DECORATION,
    }
}
