/*
 * Animates one clickable point: each unpaused frame it eases the scale toward 1.05 while hovered
 * or selected, and back to 1 otherwise. For hidden points it also shows one of three child
 * objects, chosen by state. A click raises an event named after the GameObject, and the level
 * controller then writes IsSelected, IsAlreadyTriggered and IsCanClicked back here.
 */
using UnityEngine;

public class CommonPointController : MonoBehaviour
{
    public bool IsMouseOn = false;
    public bool IsAlreadyTriggered = false;
    public bool IsSelected = false;
    public bool IsCanClicked = true;

    public bool IsHiddenPoint = false;
    private GameObject cloud;
    private GameObject content_idle;
    private GameObject content_clicked;

    private void Awake()
    {
        // The three children are looked up only if IsHiddenPoint is already true at Awake, so
        // setting it later leaves them null when ScaleHandle uses them.
        if (IsHiddenPoint)
        {
            cloud = transform.Find("cloud").gameObject;
            content_idle = transform.Find("content_idle").gameObject;
            content_clicked = transform.Find("content_clicked").gameObject;
        }
    }

    Vector3 Scale_MouseOn = new Vector3(1.05f, 1.05f, 1.0f);
    float ScaleSpeed = 0.5f;
    void Update()
    {
        ScaleHandle();
    }

    void ScaleHandle()
    {
        Vector3 currentSc = transform.localScale;
        Vector3 targetSc;

        if (GameController._instance.IsGamePaused == true)
        {
            return;
        }

        // Being triggered or unclickable outranks selection and hover, so a matched point settles
        // back at scale 1.
        if (IsAlreadyTriggered || !IsCanClicked)
        {
            targetSc = Vector3.one;
        }
        else if (IsSelected)
        {
            targetSc = Scale_MouseOn; 
        }
        else if (IsMouseOn)
        {
            targetSc = Scale_MouseOn;
        }
        else
        {
            targetSc = Vector3.one;
        }

        if (IsHiddenPoint)
        {
            if (IsAlreadyTriggered)
            {
                content_clicked.SetActive(true);
                content_idle.SetActive(false);
                cloud.SetActive(false);
            }
            else if (IsSelected)
            {
                content_clicked.SetActive(false);
                content_idle.SetActive(true);
                cloud.SetActive(false);
            }
            else
            {
                content_clicked.SetActive(false);
                content_idle.SetActive(false);
                cloud.SetActive(true);
            }
        }

        // MoveTowards caps each step at 0.5 units of vector length per second; going from 1 to
        // 1.05 in x and y is about 0.071, so it takes roughly 0.14 s.
        transform.localScale = Vector3.MoveTowards(currentSc, targetSc, Time.deltaTime * ScaleSpeed);
    }

    void OnMouseEnter()
    {
        IsMouseOn = true;
    }

    void OnMouseExit()
    {
        IsMouseOn = false;
    }

    void OnMouseDown()
    {
        if (!GameController._instance.IsPlayerCanClick)
        {
            return;
        }

        if (!IsCanClicked)
        {
            return;
        }
        // Snaps just below the hover scale as click feedback; later frames ease it back toward the
        // target.
        transform.localScale = new Vector3(1.01f, 1.01f, 1.0f);
        MyEventManager.TriggerEvent(gameObject.name, gameObject.name);
    }
}
