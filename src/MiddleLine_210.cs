/*
 * Lets the player drag this object sideways with the mouse while IsCanDraw is true. OnMouseDown
 * records the mouse's world point and the object's position, and OnMouseDrag moves it by the mouse
 * offset on x only. The custom cursor shows while the mouse is over the object or the button is
 * still held. BackToOriginPos tweens it back to its start position over 3 s.
 */
using UnityEngine;

public class MiddleLine_210 : MonoBehaviour {
    Vector3 MouseClickPos;
    Vector3 LinePosWhenClick;
    Vector3 OriginPos;

    bool IsMouseOn = false;
    bool IsMouseClicked = false;

    public bool IsCanDraw = true;

    public Texture2D cursorTexture = null;
    public Vector2 hotSpot = Vector2.zero;
    public CursorMode cursorMode;

    void Start()
    {
        OriginPos = transform.position;
    }

    public void BackToOriginPos()
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", OriginPos, "time", 3f, "easetype", iTween.EaseType.easeInOutCubic));
    }

    void Update()
    {
        if (IsMouseClicked)
        {
            // The press flag is cleared once the left button is released, even if the release
            // happens off the object.
            if (!Input.GetMouseButton(0))
            {
                IsMouseClicked = false;
            }
        }

        if (IsMouseClicked || IsMouseOn)
            Cursor.SetCursor(cursorTexture, hotSpot, cursorMode);
        else
        {
            Cursor.SetCursor(null, Vector2.zero, cursorMode);
        }
    }

    void OnMouseDown()
    {
        if (IsCanDraw)
        {
            MouseClickPos = Camera.main.ScreenToWorldPoint(ProMouse.Instance.GetLocalMousePosition());
            LinePosWhenClick = transform.position;
            IsMouseClicked = true;
        }
    }

    void OnMouseEnter()
    {
        if(IsCanDraw)
            IsMouseOn = true;
    }

    void OnMouseExit()
    {
        if(IsCanDraw)
            IsMouseOn = false;
    }
    void OnMouseDrag()
    {
        if(IsCanDraw)
        {
            Vector3 shouldMoveVector = (Camera.main.ScreenToWorldPoint(ProMouse.Instance.GetLocalMousePosition()) - MouseClickPos);
            Vector3 shouldMovePos = LinePosWhenClick + shouldMoveVector;

            // Example: pressing at x=1 with the object at x=2 and dragging to x=4 gives x=5;
            // dragging to x=12 gives 13, which is clamped to 8.7. The y and z coordinates are
            // always forced to 0.
            shouldMovePos.y = 0;
            shouldMovePos.z = 0;

            shouldMovePos.x = Mathf.Clamp(shouldMovePos.x, -8.7f, 8.7f);
            transform.position = shouldMovePos;
        }
        
    }
}
