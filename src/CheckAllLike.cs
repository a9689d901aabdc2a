using UnityEngine;

public class CheckAllLike : MonoBehaviour
{
    public LikeButton[] likebuttons;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame; an empty array counts as all liked, and nothing here ever clears
        // the flag.
        if (likebuttons != null)
        {
            bool IsAllLiked = true;
            foreach (var item in likebuttons)
            {
                if (!item.IsLike)
                {
                    IsAllLiked = false;
                    break;
                }
            }

            if (IsAllLiked)
            {
                Debug.Log("Fuck");
                GameController._instance.IsChapter2_AllLike = true;
            }
        }
    }
}
