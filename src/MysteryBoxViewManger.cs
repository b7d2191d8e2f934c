using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has only empty Start and Update methods.
/// </summary>
public class MysteryBoxViewManger : MonoBehaviour
{
		// Use this for initialization
		void Start ()
		{

		}

		// Update is called once per frame
		void Update ()
		{

		}
}
