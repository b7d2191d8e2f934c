// One placed item of a layout (obstacle, touch area or decoration): its id, which item it is and where it stands.
using UnityEngine;

namespace Assets.Scripts.Lasagna.Infrastructure
{
    public class LocatorDescription
    {
        public int id;
        public string itemName;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
    }
}
