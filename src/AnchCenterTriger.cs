/*
 * Records whichever object enters this 2D trigger as the centre element in
 * ModalUnderAgeScrollControl. It enables OKButton unless that object's YearNumberText child shows
 * "--", and eases the object's scale toward one on every frame after that.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnchCenterTriger : MonoBehaviour
{
    private GameObject obj;
    public Button OKButton;

    void OnTriggerEnter2D(Collider2D other)
    {
        ModalUnderAgeScrollControl.SetCENTARElement = other.gameObject;
        obj = other.gameObject;

        if (other.gameObject.transform.FindChild("YearNumberText").gameObject.GetComponent<Text>().text == "--")
        {
            OKButton.interactable = false;
        }
        else
        {
            OKButton.interactable = true;
        }
    }

    void Update()
    {
        if (obj != null)
        {
            // The Lerp factor of 0.25 closes a quarter of the remaining gap each frame, so a scale
            // of 0.5 becomes 0.625 and then about 0.72.
            if (!obj.gameObject.transform.localScale.Equals(Vector3.one))
            {
                obj.gameObject.transform.localScale = Vector3.Lerp(obj.gameObject.transform.localScale, Vector3.one, 0.25f);
            }
        }
    }

}
