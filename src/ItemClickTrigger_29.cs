/*
 * Scales a clickable 2D sprite toward a target size every frame. The sprite grows slightly while
 * hovered, snaps slightly smaller when pressed, and eases back to its original size on exit or
 * when clicking is turned off. A press raises a MyEventManager event whose name and argument are
 * both the game object's name. SetCanClick gates the mouse handlers and switches the BoxCollider2D
 * that Unity's mouse callbacks depend on.
 */
using UnityEngine;

// if needs to call "OnMouseDown" callback function, required Collider2D
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(BoxCollider2D))]

public class ItemClickTrigger_29 : MonoBehaviour {
    private bool IsCanClick = true;
    private float TargetScale;
    private float OriginScale;
    private float mScale;
    private float scaleOnClickRate = 0.99f;
    private float scaleMouseOverRate = 1.01f;
    private float scaleMouseOver;
    private float scaleOnClick;
    private float scalespeed;
    private float scaletime = 0.3f;

	void Start () {
        OriginScale = transform.localScale.x;
        mScale = OriginScale;
        TargetScale = OriginScale;
        scaleMouseOver = OriginScale * scaleMouseOverRate;
        scaleOnClick = OriginScale * scaleOnClickRate;
        // Speed is chosen so the hover growth takes scaletime seconds. For example, with origin
        // 1.0 the hover target is 1.01, so the speed is 0.01 / 0.3 ≈ 0.033 units per second.
        scalespeed = Mathf.Abs(OriginScale - scaleMouseOver) / scaletime;
    }
	
	// Update is called once per frame
	void Update () {
        // Update Scale
        mScale = transform.localScale.x;
        // Starts from the current transform scale rather than from the cached value, so the
        // instant shrink applied in OnMouseDown is eased back toward TargetScale.
        mScale = Mathf.MoveTowards(mScale, TargetScale, scalespeed * Time.deltaTime);
        transform.localScale = new Vector3(mScale, mScale, 1.0f);
    }

    void OnMouseEnter()
    {
        if (IsCanClick)
        {
            TargetScale = scaleMouseOver;
        }
    }

    void OnMouseExit()
    {
        if (IsCanClick)
        {
            TargetScale = OriginScale;
        }
    }

    void OnMouseDown()
    {
        if (IsCanClick)
        {
            // Snaps immediately to 0.99 of the original size. TargetScale is left unchanged, so
            // Update grows the sprite back afterwards.
            mScale = scaleOnClick;
            transform.localScale = new Vector3(mScale, mScale, 1);
            MyEventManager.TriggerEvent(gameObject.name,gameObject.name);
        }
    }

    public void SetCanClick(bool state)
    {
        IsCanClick = state;
        if (state == false)
        {
           GetComponent<BoxCollider2D>().enabled = false;
           // Resets the target so a hovered item shrinks back, because OnMouseExit ignores the
           // exit once IsCanClick is false.
           TargetScale = OriginScale;
        }
        else
        {
           GetComponent<BoxCollider2D>().enabled = true;
        }
    }

}
