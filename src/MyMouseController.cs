/*
 * Drags the cursor across the screen through ProMouse, either toward a target object until it gets
 * close, or away from it. Other code gets the single instance through _instance, which finds it in
 * the scene on first use. Update moves the cursor on every third frame while a pull is active.
 */
using UnityEngine;

public class MyMouseController : MonoBehaviour
{

    static MyMouseController mouseManager;
    bool IsForceToPos = true;
    GameObject targetobj;
    bool IsMoving = false;
    int FrameCounter = 0;
    int MovePerFrameMin = 3;
    float MoveSpeed = 3f;
    string TriggerEventName = "";
    /// <summary>
    /// Looks up the scene's instance on first access and logs an error if none exists.
    /// </summary>
    public static MyMouseController _instance
    {
        get
        {
            if (!mouseManager)
            {
                mouseManager = FindObjectOfType(typeof(MyMouseController)) as MyMouseController;

                if (!mouseManager)
                {
                    Debug.LogError("There needs to be one active EventManger script on a GameObject in your scene.");
                }
                else
                {
                    mouseManager.Init();
                }
            }

            return mouseManager;
        }
    }

    // Use this for initialization
    void Init()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (IsMoving)
        {
            FrameCounter++;
            // Wraps the counter at MovePerFrameMin, so with 3 the cursor moves on every third
            // frame.
            FrameCounter %= MovePerFrameMin;
            if (FrameCounter == 0)
            {
                MoveUpdate();
            }
        }

    }

    void MoveUpdate()
    {
        var deltaMove = new Vector2(0, 0);

        // The cursor's world position, used to test how close it is to the target.
        var Worldmouse = Camera.main.ScreenToWorldPoint(ProMouse.Instance.GetLocalMousePosition());

        if (IsForceToPos)
        {
            // Within 1 world unit of the target the named event fires and the pull ends.
            if (Vector2.Distance((Vector2)Worldmouse, (Vector2)targetobj.transform.position) < 1f)
            {
                MyEventManager.TriggerEvent(TriggerEventName);
                IsMoving = false;
                return;
            }
            deltaMove = (Vector2)Camera.main.WorldToScreenPoint(targetobj.transform.position) - ProMouse.Instance.GetLocalMousePosition();
            // Each step is MoveSpeed pixels long: with 6 every third frame, a 60 fps game moves
            // the cursor about 120 pixels per second.
            deltaMove = deltaMove.normalized * MoveSpeed;
            MoveCursor(deltaMove);
        }
        else
        {
            var targetScreenPos = (Vector2)Camera.main.WorldToScreenPoint(targetobj.transform.position);
            // Points from the target to the cursor, so the cursor is pushed away.
            deltaMove = (ProMouse.Instance.GetLocalMousePosition() - targetScreenPos);
            deltaMove = deltaMove.normalized * MoveSpeed;
            MoveCursor(deltaMove);
        }

    }

    void MoveCursor(Vector2 amount)
    {
        var targetpos = ProMouse.Instance.GetLocalMousePosition() + amount;

        // Pixel coordinates are truncated to whole numbers.
        ProMouse.Instance.SetCursorPosition((int)targetpos.x, (int)targetpos.y);
    }

    //变速运动
    public void StartMouseForceToPos(GameObject target, string Eventname, float forcespeed)
    {
        IsForceToPos = true;
        IsMoving = true;
        targetobj = target;
        MoveSpeed = forcespeed;
        TriggerEventName = Eventname;
    }

    public void StartMouseForceFromPos(GameObject target, string Eventname, float forcespeed)
    {
        IsForceToPos = false;
        IsMoving = true;
        targetobj = target;
        MoveSpeed = forcespeed;
    }

    //停止变速运动
    public void StopMouseForce()
    {
        IsMoving = false;
    }
    void OnGUI()
    {
    }
}
