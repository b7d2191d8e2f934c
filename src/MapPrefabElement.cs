/*
 * Numbers a map segment's stations in sequence and collects them. For example, index 5 with three
 * levels sets indices 5 to 7, labels 6 to 8, and returns 8.
 */
using System.Collections.Generic;
using UnityEngine;


public class MapPrefabElement : MonoBehaviour 
{
	public List<LevelStation> levels;
	public float height;
	public float heightOffset;

	public int SetLevelNumbers(int index, List<GameObject> allLevels)
	{
		for (int i = 0; i < levels.Count; i++) {
			levels[i].levelindex = index+i;
			levels[i].buttonText.text = (index + i + 1).ToString();
			allLevels.Add (levels[i].gameObject);
		}
		return index + levels.Count;
	}

}
