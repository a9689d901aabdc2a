/*
 * Turns mouse input on one board block into events: a press raises BlockClicked with this object,
 * and a drag past 0.1 world units raises BlockSlided once, with slideDirection set to the drag's
 * dominant axis.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class DuiDuiPengBlock : MonoBehaviour
{

    /// <summary>
    /// Read from the x scale in Start; selection and fade size the block relative to it.
    /// </summary>
    [HideInInspector]
    public float originalScale;
    bool IsClicked = false;
    public Vector2Int  slideDirection = Vector2Int.up;

    Vector3 PressMousePos = Vector3.zero;

    // Start is called before the first frame update
    void Start()
    {
        originalScale = transform.localScale.x;
    }

    bool IsCanClick = true;
    public void OnDelete()
    {
        // Stops a running selection tween so it cannot resize the block during the fade, and locks
        // out further input.
        iTween.Stop(gameObject);
        transform.localScale = new Vector3(originalScale, originalScale);
        IsCanClick = false;
    }

    public void SetSelect(bool value){
        if(value){
            iTween.ScaleTo(gameObject, new Vector3(originalScale*1.05f,originalScale*1.05f),1);
        }else{
            iTween.ScaleTo(gameObject, new Vector3(originalScale,originalScale),1);
        }
    }

    private void OnMouseDown() {
        if(IsCanClick){
            MyEventManager.TriggerEvent("BlockClicked",gameObject);
            PressMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            IsClicked = true;
        }
    }

   
    private void OnMouseDrag() {
        if(!IsCanClick){
            return;
        }
        if (!IsClicked)
        {
            return;
        }
        Vector3 ReleaseMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Ties between the axes count as vertical; clearing IsClicked stops a second slide until
        // the next press.
        if(Vector3.Distance(ReleaseMousePos,PressMousePos)>0.1f){
            Vector3 SlideDir = ReleaseMousePos - PressMousePos;
            Debug.Log(SlideDir);
            if(Mathf.Abs(SlideDir.x)>Mathf.Abs(SlideDir.y)){ //横向
                if(SlideDir.x>0){ //右刷
                    slideDirection = Vector2Int.right;
                }else{
                    slideDirection = Vector2Int.left;
                }
            }else{
                if(SlideDir.y > 0){
                    slideDirection = Vector2Int.up;
                }else{
                    slideDirection = Vector2Int.down;
                }
            }
            MyEventManager.TriggerEvent("BlockSlided",gameObject);
            IsClicked = false;
        }
    }
}
