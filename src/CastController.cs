/*
 * Scrolls the Content object from where it started toward CastEndPos each time this component is
 * enabled, then calls controller.BackToTitle once it arrives; holding the left mouse button raises
 * the speed from 10 to 100 units per second.
 */
using UnityEngine;

public class CastController : MonoBehaviour
{
    public GameObject CastEndPos;
    public GameObject Content;
    public TitleController controller;

    private float SpeedSlow = 10.0f;
    private float SpeedFast = 100.0f;

    private bool IsMoving = false;
    private Vector3 OriginPos;

    private void Awake()
    {
        // Cached once in Awake so every later enable restarts the scroll from this spot, not from
        // where the last run stopped.
        OriginPos = Content.transform.position;
    }
    private void OnEnable()
    {
        StartMoving();
    }

    void StartMoving()
    {
        Content.transform.position = OriginPos;
        IsMoving = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(IsMoving)
        {
            float speed = 0.0f;
            if (Input.GetMouseButton(0))
            {
                speed = SpeedFast;
            }
            else
            {
                speed = SpeedSlow;
            }
            Content.transform.position = Vector3.MoveTowards(Content.transform.position,CastEndPos.transform.position,speed*Time.deltaTime);
            // The 0.1 threshold ends the run; clearing IsMoving first makes BackToTitle fire only
            // once per enable.
            if (Vector3.Distance(Content.transform.position,CastEndPos.transform.position)<0.1f)
            {
                IsMoving = false;
                controller.BackToTitle();
            }
        }
    }
}
