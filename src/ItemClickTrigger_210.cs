using UnityEngine;

/// <summary>
/// Clickable room item of level 2-10: it grows 1% on hover, dips 1% on click and raises the string
/// event named after its GameObject, carrying BlockName ("calendar" on both calendars), or the
/// object name when BlockName is empty.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(BoxCollider2D))]
public class ItemClickTrigger_210 : MonoBehaviour {

    public string BlockName = "";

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

    GameObject Line;

    void Start () {
        OriginScale = this.transform.localScale.x;
        mScale = OriginScale;
        TargetScale = OriginScale;

        scaleMouseOver = OriginScale * scaleMouseOverRate;
        scaleOnClick = OriginScale * scaleOnClickRate;

        scalespeed = Mathf.Abs(OriginScale - scaleMouseOver) / scaletime;
    }

    void Update () {
        mScale = this.transform.localScale.x;

        mScale = Mathf.MoveTowards(mScale, TargetScale, scalespeed * Time.deltaTime);

        this.transform.localScale = new Vector3(mScale, mScale, 1);
    }

    void OnMouseEnter() {
        if (IsCanClick)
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
            MyEventManager.TriggerEvent(gameObject.name, BlockName == "" ? gameObject.name : BlockName);
        }
    }

    /// <summary>
    /// The divider line of the room this item belongs to.
    /// </summary>
    public void SetLine(GameObject line) {
        Line = line;
    }

    public void SetCanClick(bool state) {
        IsCanClick = state;
        if (!state) {
            GetComponent<BoxCollider2D>().enabled = false;
            TargetScale = OriginScale;
        } else
            GetComponent<BoxCollider2D>().enabled = true;
    }
}
