/*
 * On start, instantiates three copies of the first obstacle prefab, so obstacles must hold at
 * least one entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelCreator : MonoBehaviour {

    public PolyNav2D polyNav;

    public List<GameObject> obstacles = new List<GameObject>();

    public int gridX = 3;
    public int gridY = 3;

    void Start ()
    {
        for (int i = 0; i < 3; i++)
        {
            GameObject o = Instantiate(obstacles[0]);

            int x = Random.Range(0, gridX);
            int y = Random.Range(0, gridY);
        }
    }

    void Update ()
    {
    }
}
