/*
 * Moves three sticks along the line from StartPos to EndPos as the player drags them, keeping
 * minimum gaps between neighbours. StartDrag subscribes to "StickDrag"; each callback works out
 * which stick was dragged, converts the mouse to world space and calls the handler for that stick.
 * Each handler projects the mouse x onto the line, clamps the dragged stick, pushes its neighbours
 * so no gap shrinks, then writes all three positions. Pushing stick 0 almost to the end snaps all
 * three against EndPos, stops listening and raises "Cover2Open".
 */
using UnityEngine;

public class CoverStickControll : MonoBehaviour {

    public GameObject[] sticks;
    public GameObject StartPos;
    public GameObject EndPos;
    /// <summary>
    /// Unit direction from StartPos to EndPos, set in Start; every gap offset is a multiple of it,
    /// so Start must run before any drag is handled.
    /// </summary>
    Vector3 NormalVectorLine;
    /// <summary>
    /// Minimum gap from stick 0 to stick 1 along the line.
    /// </summary>
    public float DistanceBetweenStick_0=0.239f;
    /// <summary>
    /// Minimum gap from stick 1 to stick 2.
    /// </summary>
    public float DistanceBetweenStick_1=0.235f;
    /// <summary>
    /// Gap left between stick 2 and EndPos when the sticks are packed at the end.
    /// </summary>
    public float DistanceBetweenStick_2=0.244f;

    float DisplayValue;

    void Start()
    {
        NormalVectorLine = (EndPos.transform.position - StartPos.transform.position).normalized;
    }

    public void StartDrag()
    {
        MyEventManager.StartListening("StickDrag", OnStickDrag);
    }

    void OnStickDrag(GameObject obj)
    {
        // An object matching none of the sticks keeps id 0 and is handled as stick 0.
        int id = 0;
        if (obj == sticks[0])
        {
            id = 0;
        }else if (obj == sticks[1])
        {
            id = 1;
        }
        else if (obj == sticks[2])
        {
            id = 2;
        }
        Debug.Log("id:" + id);
        AdjustStickPos(id, Camera.main.ScreenToWorldPoint(ProMouse.Instance.GetLocalMousePosition()));
    }


    public void AdjustStickPos(int id, Vector3 Newpos)
    {
        switch(id)
        {
            case 0:
                StickAdjustHandle0(Newpos);
                break;
            case 1:
                StickAdjustHandle1(Newpos);
                break;
            case 2:
                StickAdjustHandle2(Newpos);
                break;
        }

    }
    void StickAdjustHandle0(Vector3 Newpos)
    {
        float unaccuracy = 0.05f;
        // Fraction along the line from x alone: with StartPos.x 0, EndPos.x 2 and mouse x 0.5,
        // value is 0.25 and the stick goes a quarter of the way. The clamps compare x only, so the
        // line is treated as running toward larger x.
        float value = ((Newpos.x) - (StartPos.transform.position.x)) / ((EndPos.transform.position.x) - (StartPos.transform.position.x));
        Vector3 newpos0 = StartPos.transform.position + value * (EndPos.transform.position - StartPos.transform.position);
        Vector3 newpos1 = sticks[1].transform.position;
        Vector3 newpos2 = sticks[2].transform.position;


        Vector3 StartPos0 = StartPos.transform.position;
        // The packed position of stick 0 minus another 0.05 along the line, so the snap triggers
        // slightly before stick 0 reaches its packed spot.
        Vector3 EndPos0 = EndPos.transform.position - NormalVectorLine * (DistanceBetweenStick_0 + DistanceBetweenStick_1 + DistanceBetweenStick_2+ unaccuracy);

        if (newpos0.x < StartPos0.x)
        {
            newpos0 = StartPos0;
        }
        else if (newpos0.x > EndPos0.x)
        {
            // Each stick is placed at its gap measured back from EndPos; the return skips the push
            // steps below.
            newpos0 = EndPos.transform.position - NormalVectorLine * (DistanceBetweenStick_0+DistanceBetweenStick_1+DistanceBetweenStick_2);
            newpos1 = EndPos.transform.position - NormalVectorLine * (DistanceBetweenStick_1 + DistanceBetweenStick_2);
            newpos2 = EndPos.transform.position - NormalVectorLine *  DistanceBetweenStick_2;
            sticks[0].transform.position = newpos0;
            sticks[1].transform.position = newpos1;
            sticks[2].transform.position = newpos2;
            MyEventManager.StopListening("StickDrag", OnStickDrag);
            MyEventManager.TriggerEvent("Cover2Open");
            return;

        }

        // Stick 1 is pushed ahead of stick 0, then stick 2 ahead of the possibly moved stick 1; a
        // stick already further along stays put.
        Vector3 L1 = newpos0 + NormalVectorLine * DistanceBetweenStick_0;
        if (newpos1.x < L1.x)
        {
            newpos1 = L1;
        }

        Vector3 L2 = newpos1 + NormalVectorLine * DistanceBetweenStick_1;
        if (newpos2.x < L2.x)
        {
            newpos2 = L2;
        }

        sticks[0].transform.position = newpos0;
        sticks[1].transform.position = newpos1;
        sticks[2].transform.position = newpos2;
    }

    void StickAdjustHandle1(Vector3 Newpos)
    {
        float value = ((Newpos.x) - (StartPos.transform.position.x)) / ((EndPos.transform.position.x) - (StartPos.transform.position.x));
        Vector3 newpos1 = StartPos.transform.position + value * (EndPos.transform.position - StartPos.transform.position);

        Vector3 newpos0 = sticks[0].transform.position;
        Vector3 newpos2 = sticks[2].transform.position;

        // Stick 1 is bounded so stick 0 still fits behind it and stick 2 plus its end gap fit
        // ahead.
        Vector3 StartPos1 = StartPos.transform.position + NormalVectorLine * DistanceBetweenStick_0;
        Vector3 EndPos1 = EndPos.transform.position - NormalVectorLine * (DistanceBetweenStick_1 + DistanceBetweenStick_2);

        if (newpos1.x < StartPos1.x)
        {
            newpos1 = StartPos1;
        }
        else if (newpos1.x > EndPos1.x)
        {
            newpos1 = EndPos1;
        }

        // Stick 0 is pulled back only if closer than gap 0 behind stick 1; stick 2 is pushed ahead
        // by the same rule.
        Vector3 L1 = newpos1 - NormalVectorLine * DistanceBetweenStick_0;
        if (newpos0.x > L1.x)
        {
            newpos0 = L1;
        }
        Vector3 L2 = newpos1 + NormalVectorLine * DistanceBetweenStick_1;
        if (newpos2.x < L2.x)
        {
            newpos2 = L2;
        }

        sticks[0].transform.position = newpos0;
        sticks[1].transform.position = newpos1;
        sticks[2].transform.position = newpos2;
    }

    void StickAdjustHandle2(Vector3 Newpos)
    {
        float value = ((Newpos.x) - (StartPos.transform.position.x)) / ((EndPos.transform.position.x) - (StartPos.transform.position.x));
        Vector3 newpos2 = StartPos.transform.position + value * (EndPos.transform.position - StartPos.transform.position);

        Vector3 newpos0 = sticks[0].transform.position;
        Vector3 newpos1 = sticks[1].transform.position;

        // Stick 2 is bounded so sticks 0 and 1 fit behind it; dragging it never triggers the
        // opening.
        Vector3 StartPos2 = StartPos.transform.position + NormalVectorLine * (DistanceBetweenStick_0 + DistanceBetweenStick_1);
        Vector3 EndPos2 = EndPos.transform.position - NormalVectorLine * (DistanceBetweenStick_2 );

        if (newpos2.x < StartPos2.x)
        {
            newpos2 = StartPos2;
        }
        else if (newpos2.x > EndPos2.x)
        {
            newpos2 = EndPos2;
        }

        // Stick 1 is pulled back first, so stick 0's limit uses the updated stick 1 and a push
        // ripples from stick 2 down to stick 0.
        Vector3 L2 = newpos2 - NormalVectorLine * (DistanceBetweenStick_1);
        if (newpos1.x > L2.x)
        {
            newpos1 = L2;
        }
        Vector3 L1 = newpos1 - NormalVectorLine * (DistanceBetweenStick_0);
        if (newpos0.x > L1.x)
        {
            newpos0 = L1;
        }

        sticks[0].transform.position = newpos0;
        sticks[1].transform.position = newpos1;
        sticks[2].transform.position = newpos2;
    }

    void OnGUI()
    {
    }
}
