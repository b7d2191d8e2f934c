/*
 * Keeps a reusable set of copies of one prefab, created inactive in Start, and hands out the first
 * inactive one on request, adding new copies only when willGrow is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPooler : MonoBehaviour {

	public static ObjectPooler current;
	public GameObject pooledObject;
	public int pooledAmount = 20;
	public bool willGrow;

	public string poolType;

	List<GameObject> pooledObjects;

	void Awake (){
		// Whichever pool's Awake runs last ends up in current.
		current = this;
	}

	// Use this for initialization
	void Start () {
		pooledObjects = new List<GameObject>();
		for (int i=0;i < pooledAmount;i++){
			GameObject obj = Instantiate(pooledObject);
			obj.SetActive(false);
			pooledObjects.Add(obj);
		}
	}

	public GameObject GetPooledObject ()
	{
		for (int i=0;i < pooledObjects.Count;i++){
			// The returned object is still inactive; until the caller activates it, the next call
			// returns the same object.
			if (!pooledObjects[i].activeInHierarchy){
				return pooledObjects[i];
			}
		}
		if (willGrow){
			// Copies made here are not deactivated, so they come back already active.
			GameObject obj = Instantiate(pooledObject);
			pooledObjects.Add (obj);
			return obj;
		}

		// Reached when every copy is active and willGrow is false.
		return null;
	}

}
