/*
 * Every frame resizes the attached camera's viewport to a centred 16:9 area, with bars above and
 * below on narrower screens and at the sides on wider ones.
 */
using UnityEngine;

public class ScreenRatioFitter : MonoBehaviour {

	// Use this for initialization
	void Start () {

        UpdateRatio();
	}
	
	void Update()
    {
        UpdateRatio();
    }

    public void UpdateRatio()
    {
        float standRatio = 16.0f / 9;

        float currentRatio = (float)Screen.width / Screen.height / standRatio;

        Camera cam = GetComponent<Camera>();

        Rect rect;

        // At 4:3 the ratio is 0.75, giving height 0.75 at y 0.125; at 21:9 it is 1.3125, giving
        // width about 0.762 at x about 0.119.
        if (currentRatio < 1)
        {
            rect = cam.rect;
            rect.width = 1;
            rect.height = currentRatio;
            rect.x = 0;
            rect.y = (1 - currentRatio) / 2;
            cam.rect = rect;
        }
        else
        {
            float rw = 1 / currentRatio;
            Rect camrect = cam.rect;
            camrect.width = rw;
            camrect.height = 1;
            camrect.x = (1 - rw) / 2;
            camrect.y = 0;
            cam.rect = camrect;

        }

     

    }
}
