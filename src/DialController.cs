/*
 * One digit wheel: each click raises value by one and slides the number strip up by YSpacePerDial
 * over 0.2 seconds; on reaching 10 the value wraps to 0 and the strip jumps back to its start.
 */
using UnityEngine;

public class DialController : MonoBehaviour {
    //表盘
    public GameObject Numbers;  //10个数字的底部
    float YSpacePerDial = 0.5f;  //每次移动的距离
    public int value; //当前数到了这个转盘的几

    public bool IsCanMove;
    bool IsMoving;
    Vector3 NumberOriginalPos;


    /// <summary>
    /// Init runs once from whichever of Awake or InitNumber comes first, so the origin is never
    /// recorded after an offset was applied.
    /// </summary>
    bool Inited;
    void Init()
    {
        if (Inited)
            return;
        Inited = true;

        NumberOriginalPos = Numbers.transform.position;
    }
    void Awake()
    {
        Init();
    }
    public void InitNumber(int num)
    {
        Init();
        Numbers.transform.position = NumberOriginalPos + Vector3.up * num * YSpacePerDial;
        value = num;
    }
    void OnMouseDown()
    {
        if (IsMoving)
            return;
        if (!IsCanMove)
            return;

        NextNum();
    }
    void NextNum()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_NumberRotate);
        IsMoving = true;
        value += 1;
        Vector3 NumberMoveTo = NumberOriginalPos + Vector3.up * value * YSpacePerDial;
        iTween.MoveTo(Numbers, iTween.Hash("position", NumberMoveTo, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", "OnMoveDone", "oncompletetarget", this.gameObject));
    }

    void OnMoveDone()
    { 
        IsMoving=false;
        // At 0.5 units per step, value 10 sits 5 units above the origin before this reset.
        if (value == 10)
        {
            value = 0;
            Numbers.transform.position = NumberOriginalPos;
        }
    }
}
