/*
 * Eases the object's uniform scale toward targetScale each frame, up to 1.01 after
 * MyMouseEnterHandler and back to 1 after MyMouseExitHandler. SetHideItemActive switches the
 * BoxCollider2D on or off, and when it switches it off it also drops the target back to 1.
 */
using UnityEngine;

public class HidenItemController : MonoBehaviour {

    float mScale = 1f;
    float scalespeed;
    float targetScale = 1;

    float scaleMouseOver = 1.01f;

    float scaletime = 0.3f;

        

    void Start () {
        // A 0.01 step over 0.3 s gives about 0.033 scale per second.
        scalespeed = (scaleMouseOver - 1) / scaletime; 
    }
	
	void Update () {

        mScale = transform.localScale.x;
        mScale = Mathf.MoveTowards(mScale, targetScale, Time.deltaTime * scalespeed);
        transform.localScale = new Vector3(mScale, mScale, 1);
    }

    public void MyMouseEnterHandler()
    {
        targetScale = scaleMouseOver;

    }

    public void MyMouseExitHandler()
    {
        targetScale = 1;

    }

    public void SetHideItemActive(bool state)
    {
        if(state)
        {
            GetComponent<BoxCollider2D>().enabled = true;

        }
        else
        {
            GetComponent<BoxCollider2D>().enabled = false;
            MyMouseExitHandler();
        }

    }

}
