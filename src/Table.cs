/*
 * Holds references to a table's boundary and visual transforms, plus a list of markers from which
 * GetHighestMarker returns the one with the greatest world Y.
 */
using UnityEngine;
using System.Collections.Generic;


public class Table : MonoBehaviour {

    public Transform upperBoundLocator;
    public Transform lowerBoundLocator;
    public Transform leftBoundLocator;
    public Transform rightBoundLocator;
    public Transform visual;

    public List<Transform> zOffsetMarkers = new List<Transform>();

    public Transform GetHighestMarker()
    {
        Transform highestMarker = null;
        // Starting at negative infinity lets any marker win the first comparison. An empty list
        // returns null, and on ties the earlier marker is kept.
        float maxY = float.NegativeInfinity;

        foreach (Transform marker in zOffsetMarkers)
        {
            if (marker.position.y > maxY)
            {
                highestMarker = marker;
                maxY = marker.position.y;
            }
        }
        return highestMarker;
    }
}
