/*
 * Clicking this object's collider raises the "ToLivingRoom" event through MyEventManager.
 */
using UnityEngine;

public class GoBackButton : MonoBehaviour
{
    private void OnMouseDown()
    {
        MyEventManager.TriggerEvent("ToLivingRoom");
    }
}
