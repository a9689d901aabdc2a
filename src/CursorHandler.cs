/*
 * Hides its own GameObject from the editor Hierarchy window on Awake.
 */
using UnityEngine;

public class CursorHandler : MonoBehaviour {
    void Awake()
    {
        this.gameObject.hideFlags=HideFlags.HideInHierarchy;
    }
}
