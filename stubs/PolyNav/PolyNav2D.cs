// Stand-in for the PolyNav plug-in's navigation map (PolyNav2D): agents walk in straight lines, so generating the map has nothing to build.
using UnityEngine;

public class PolyNav2D : MonoBehaviour
{
    public void GenerateMap(bool generateMaster)
    {
    }
}
