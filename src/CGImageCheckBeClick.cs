/*
 * Forwards UI pointer clicks on this object to the assigned CgController's ImageIsClicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CGImageCheckBeClick : MonoBehaviour, IPointerClickHandler
{
    public CgController cgcontroller;
    public void OnPointerClick(PointerEventData eventData)
    {
        cgcontroller.ImageIsClicked();
    }
}
