using UnityEngine;

public class DropItemController : MonoBehaviour {

    public bool IsCanDrag = false;

    public GameObject Girl;
    public float StayDistance = 1f;

    /// <summary>
    /// The item follows the cursor while dragged; once it reaches the girl, "BoyStayWithGirl" is raised.
    /// </summary>
    void OnMouseDrag()
    {
        if (!IsCanDrag)
        {
            return;
        }

        Vector3 pos = Camera.main.ScreenToWorldPoint(ProMouse.Instance.GetLocalMousePosition());
        pos.z = transform.position.z;
        transform.position = pos;

        if (Vector2.Distance(transform.position, Girl.transform.position) <= StayDistance)
        {
            MyEventManager.TriggerEvent("BoyStayWithGirl");
        }
    }
}
