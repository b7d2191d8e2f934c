/*
 * Records whichever object enters this 2D trigger as the upper element in
 * ModalUnderAgeScrollControl, then on each frame eases that object's scale a quarter of the way
 * toward 0.5 on every axis.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnchUPTriger : MonoBehaviour
{
    private GameObject obj;

    void OnTriggerEnter2D(Collider2D other)
    {
        ModalUnderAgeScrollControl.SetUPElement = other.gameObject;
        obj = other.gameObject;
    }
    void Update()
    {
        if (obj != null)
        {
            if (!obj.gameObject.transform.localScale.Equals(new Vector3(0.5f, 0.5f, 0.5f)))
            {
                obj.gameObject.transform.localScale = Vector3.Lerp(obj.gameObject.transform.localScale, new Vector3(0.5f, 0.5f, 0.5f), 0.25f);
            }
        }
    }
}
