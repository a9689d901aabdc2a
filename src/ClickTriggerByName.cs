/*
 * Raises the MyEventManager event named after this object on click.
 */
using UnityEngine;

public class ClickTriggerByName : MonoBehaviour {

    private void OnMouseDown() {
        MyEventManager.TriggerEvent(gameObject.name);
    }

}
