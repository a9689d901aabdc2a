/*
 * Makes a clickable item swell slightly while hovered, shrink briefly when clicked, and raise a
 * MyEventManager event named after itself, carrying its name as the argument.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(BoxCollider2D))]
public class ItemClickTrigger_26 : MonoBehaviour {

    float TargetScale;
    float OriginScale;
    float mScale;

    float scalespeed;

    float scaleMouseOver;
    float scaleOnClick;
    float scaleOnClickRate = 0.99f;
    float scaleMouseOverRate = 1.01f;

    float scaletime = 0.3f;

    bool IsCanClick = true;

    void Start () {
        OriginScale = this.transform.localScale.x;
        mScale = OriginScale;
        TargetScale = OriginScale;

        scaleMouseOver = OriginScale * scaleMouseOverRate;
        scaleOnClick = OriginScale * scaleOnClickRate;

        // This speed makes the hover growth take scaletime seconds. An origin scale of 2 grows to
        // 2.02, so the speed is 0.02 / 0.3, about 0.067 per second.
        scalespeed = Mathf.Abs(OriginScale - scaleMouseOver) / scaletime;
    }
	
	void Update () {
        // The scale is read back from the transform each frame, so the shrink set on click is
        // eased back toward TargetScale from the smaller size.
        mScale = this.transform.localScale.x;

        mScale = Mathf.MoveTowards(mScale, TargetScale, scalespeed * Time.deltaTime);

        this.transform.localScale = new Vector3(mScale, mScale, 1);
	}

    void OnMouseEnter() {
        if(IsCanClick)
            TargetScale = scaleMouseOver;
    }

    void OnMouseExit() {
        if (IsCanClick)
            TargetScale = OriginScale;
    }

    void OnMouseDown() {
        if (IsCanClick) {
            mScale = scaleOnClick;
            this.transform.localScale = new Vector3(mScale, mScale, 1);
            MyEventManager.TriggerEvent(gameObject.name, gameObject.name);
        }
    }

    /// <summary>
    /// Turning clicks off also disables the collider, so mouse events stop, and returns the target
    /// to the original size so a hovered item shrinks back.
    /// </summary>
    public void SetCanClick(bool state) {
        IsCanClick = state;
        if (!state) {
            GetComponent<BoxCollider2D>().enabled = false;
            TargetScale = OriginScale;
        } else
            GetComponent<BoxCollider2D>().enabled = true;
    }
}
