/*
 * Broadcasts AnimeDone, ending level 22's pig animation waits.
 */
using UnityEngine;

public class PigAnimeController22 : MonoBehaviour
{
    public void AnimeDone()
    {
        MyEventManager.TriggerEvent("AnimeDone");
    }
}
