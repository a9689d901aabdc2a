// Stand-in for UnityEngine's Camera: an orthographic camera mapping screen pixels to world units.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>
        /// Gives the first enabled camera on an active object here, with no tag check; Unity looks
        /// only at cameras tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in PlayerLoop.objects)
                {
                    Camera c = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        public float aspect { get { Rect p = pixelRect; return p.width / p.height; } }

        /// <summary>
        /// Always an orthographic projection here; Unity also projects perspective cameras.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 local = new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Rect p = pixelRect;
            return ViewportToWorldPoint(new Vector3((s.x - p.x) / p.width, (s.y - p.y) / p.height, s.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Rect p = pixelRect;
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }
    }
}
