/*
 * Sets IsBeClicked on a mouse press over this object, ignoring presses while the game is paused.
 */
using UnityEngine;

public class ClickTrigger : MonoBehaviour
{
    public bool IsBeClicked = false;

    private void OnMouseDown()
    {
        if (GameController._instance.IsGamePaused)
        {
            return;
        }
        IsBeClicked = true;
    }
}
