/*
 * Raises the "StickDrag" event with this object as payload while the mouse drags its collider.
 */
using UnityEngine;

public class CoverStick : MonoBehaviour {

	
	void OnMouseDrag()
    {
        MyEventManager.TriggerEvent("StickDrag", this.gameObject);
    }
}
