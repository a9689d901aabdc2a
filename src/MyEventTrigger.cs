/*
 * Logs this GameObject's name and raises the parameterless event of the same name.
 */
using UnityEngine;

public class MyEventTrigger : MonoBehaviour {

	public void TriggerWithObjName()
    {
        Debug.Log(gameObject.name);
        MyEventManager.TriggerEvent(gameObject.name);
    }
}
