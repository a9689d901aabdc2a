/*
 * Lets other components or events destroy the GameObject this component is on.
 */
using UnityEngine;

public class KillSelfHandle : MonoBehaviour
{
    public void KillSelf()
    {
        Destroy(this.gameObject);
    }
}
