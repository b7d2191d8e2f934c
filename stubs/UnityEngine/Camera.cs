// Stand-in for the Unity engine's Camera and Screen: screen points are world points on x and y.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        private bool m_Orthographic = true;

        [SerializeField]
        private float m_OrthographicSize = 5f;

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled)
                    {
                        if (camera.CompareTag("MainCamera"))
                        {
                            return camera;
                        }
                        first = first ?? camera;
                    }
                }
                return first;
            }
        }

        /// <summary>
        /// This stub changes only z and ignores the projection, size and camera x and y; Unity maps
        /// pixel coordinates through the camera's projection and transform.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x, position.y, transform.position.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x, position.y, position.z - transform.position.z);
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }
}
