/*
 * Toggles a like flag on each click and shows the matching sprite.
 */
using UnityEngine;
using UnityEngine.UI;
public class LikeButton : MonoBehaviour
{
    public bool IsLike;
    public Sprite likeimage;
    public Sprite unlikeimage;

    public void OnClikeHandle()
    {
        // Flips the flag first, so the sprite follows the new state.
        IsLike = IsLike == true ? false : true;
        if (IsLike)
        {
            GetComponent<Image>().sprite = likeimage;
        }
        else
        {
            GetComponent<Image>().sprite = unlikeimage;
        }
    }
}
