/*
 * Controls one note: it becomes clickable when its flight from the start point ends, and one click
 * marks it clicked, removes its sprite mask and sends it round the level's path while broadcasting
 * MelodyClicked.
 */
using UnityEngine;

public class MelodyController_23 : MonoBehaviour
{

    [HideInInspector]
    public float melodyspeed = 1.5f;
    public bool IsCanClick;
    public bool IsClicked;
    public LevelController_23 levelcontroll;

    public void StopMask()
    {
        GetComponentInChildren<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
    }


    /// <summary>
    /// Moves to the first path point first, so the looping path starts from there.
    /// </summary>
    public void StartPatrol()
    {
        iTween.Stop(gameObject);
        var path = levelcontroll.Getpath();
        iTween.MoveTo(gameObject, iTween.Hash("position", path[0], "easetype", iTween.EaseType.linear, "speed", melodyspeed, "oncomplete", "Patrolcallback"));
    }

    void Patrolcallback()
    {
        // movetopath false because the note is already at the path's first point.
        iTween.MoveTo(gameObject, iTween.Hash("path", levelcontroll.Getpath(), "looptype", iTween.LoopType.loop, "speed", melodyspeed, "easetype", iTween.EaseType.linear, "movetopath", false));
    }

    public void StartClick()
    {
        IsCanClick = true;
    }

    /// <summary>
    /// Acts only once, and only after StartClick.
    /// </summary>
    void OnMouseDown()
    {
        if (IsCanClick && IsClicked == false)
        {
            IsClicked = true;
            StopMask();
            StartPatrol();
            MyEventManager.TriggerEvent("MelodyClicked");
        }
    }
}
