// Stand-in for UnityEngine's RectTransform, RectTransformUtility and Canvas.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    public static class RectTransformUtility
    {
        // Casts the screen point along the camera's view (or straight in, with no camera) onto the
        // rect's plane and gives that point in the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin = cam == null ? new Vector3(screenPoint.x, screenPoint.y, -100f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            Vector3 dir = cam == null ? Vector3.forward : cam.transform.rotation * Vector3.forward;
            Vector3 normal = rect.rotation * Vector3.forward;
            float den = Vector3.Dot(dir, normal);
            if (Mathf.Approximately(den, 0f)) return false;
            Vector3 hit = origin + dir * (Vector3.Dot(rect.position - origin, normal) / den);
            localPoint = rect.InverseTransformPoint(hit);
            return true;
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}
