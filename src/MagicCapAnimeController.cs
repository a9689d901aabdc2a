/*
 * Lets other code play the cap Animator's MoveDone and ContainStore states by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagicCapAnimeController : MonoBehaviour
{
    /// <summary>
    /// 移动完成
    /// </summary>
    public void OnMoveDone()
    {
        GetComponent<Animator>().Play("MoveDone");
    }
    /// <summary>
    /// 将帽子盖住store
    /// </summary>
    public void OnContainStore()
    {
        GetComponent<Animator>().Play("ContainStore");
    }
}
