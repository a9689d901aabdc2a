/*
 * Scales a clickable 2D object up slightly while the mouse is over it and back down when it
 * leaves. A click raises an event named after the GameObject, unless the pointer is over UI or
 * clicking is turned off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
[RequireComponent(typeof(Collider2D))]
public class Level3ClickableItem : MonoBehaviour {

    public bool IsScale = true;
    public float ScaleFactor = 1.01f;
    public bool IsCanClick = true;

    private bool IsMouseOn;

    private Vector3 OriginalScale;
    private Vector3 TargetScale;
    private Vector3 BigScale;

    private float ScaleTime = 0.2f;
    private float ScaleSpeed;

    private void Start() {
        OriginalScale = this.transform.localScale;
        TargetScale = OriginalScale;

        BigScale = ScaleFactor * OriginalScale;

        // The speed makes a full swing take ScaleTime seconds. For example, with ScaleFactor 1.01
        // and a scale of (1,1,1), the distance is about 0.0173, so the speed is about 0.0866 per
        // second and the swing lasts 0.2 s.
        ScaleSpeed = Vector3.Distance(OriginalScale, BigScale) / ScaleTime;
    }

    private void Update() { 
        if (!IsScale) {
            TargetScale = OriginalScale;
        }
        // MoveTowards steps at a constant rate and never overshoots, so the scale settles exactly
        // on the target.
        this.transform.localScale = Vector3.MoveTowards(this.transform.localScale, TargetScale, ScaleSpeed * Time.deltaTime); 
    }

    void OnMouseDown() {
        //当点到UI时不触发
        if (EventSystem.current.IsPointerOverGameObject()) {
            return;
        }
        //触发逻辑
        if (IsCanClick) {
            MyEventManager.TriggerEvent(gameObject.name); 
            // The click snaps the scale back to its original size at once, skipping the shrink
            // animation.
            transform.localScale = OriginalScale;
        } 
    }

    private void OnMouseExit() {
        IsMouseOn = false;
        TargetScale = OriginalScale;
    }

    private void OnMouseOver() {
        IsMouseOn = true;
        TargetScale = BigScale;    
    }

}
