/*
 * Once at start, sets the CanvasScaler to match width when the screen is more than 1% narrower
 * than 16:9 and height when it is more than 1% wider; otherwise the setting stays.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyUIScalerAdjuster : MonoBehaviour
{

    CanvasScaler canvasscaler;


    void Start()
    {
        canvasscaler = GetComponent<CanvasScaler>();

        float standRatio = 16.0f / 9;

        float currentRatio = (float)Screen.width / Screen.height / standRatio;
        if (currentRatio < 0.99f)
        {

            canvasscaler.matchWidthOrHeight = 0;

        }
        else if (currentRatio > 1.01f)
        {
           

            canvasscaler.matchWidthOrHeight = 1;

        }

    }

}
