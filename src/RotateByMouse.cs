/*
 * Lets the player drag with the left mouse button to spin RotateTarget, but only after
 * ActiveRotate(true) and only when the drag starts on this object's collider. The cursor is hidden
 * during the drag. On release, or on ActiveRotate(false), the cursor is moved back to where the
 * drag began and shown again two frames later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotateByMouse : MonoBehaviour
{
    public GameObject RotateTarget;

    private float RotateSpeed = 5.0f;
    private bool IsMouseOn;
    private bool IsCanRotate;

    Vector2 m_MousePos;
    // Update is called once per frame
    void Update()
    {
        if (!Input.GetKey(KeyCode.Mouse0) && IsMouseOn)
        {
            IsMouseOn = false;
            StartCoroutine(MouseUpHandle());
        }


        if (IsMouseOn && IsCanRotate)
        {
            // Horizontal mouse motion turns the target about world Y (negated) and vertical motion
            // about world X, both scaled by RotateSpeed 5.
            float h = RotateSpeed * Input.GetAxis("Mouse X");
            float v = RotateSpeed * Input.GetAxis("Mouse Y");

            RotateTarget.transform.Rotate(new Vector3(v, -h), Space.World);
        }
    }

    IEnumerator MouseUpHandle()
    {
        ProMouse.Instance.SetCursorPosition((int)m_MousePos.x, (int)m_MousePos.y);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Cursor.visible = true;
    }

    void OnMouseDown()
    {
        if (IsCanRotate)
        {
            m_MousePos = ProMouse.Instance.GetLocalMousePosition();
            Cursor.visible = false;

            IsMouseOn = true;
        }
    }

    public void  ActiveRotate(bool state)
    {
        if (state)
        {
            IsCanRotate = true;
        }
        else
        {
            IsCanRotate = false;
            // A drag still held ends here, so the cursor comes back as on release.
            if (IsMouseOn)
                StartCoroutine(MouseUpHandle());
            IsMouseOn = false;
        }
    }
}
