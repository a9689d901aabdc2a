/*
 * Moves a character along its x axis at Speed per second and drives its Animator flags. SetWalking
 * switches walking on or off and flips the sprite by scale.
 */
using UnityEngine;

public class Person22 : MonoBehaviour
{
    public float Speed;
    private Animator anime;
    // Start is called before the first frame update
    void Start()
    {
        anime = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Negative Speed, such as -1, moves the character toward lower x while it is unrotated.
        transform.Translate(new Vector3(Speed * Time.deltaTime, 0, 0));
    }

    public void SetFood(bool newState)
    {
        anime.SetBool("IsFood", newState);
    }
    /// <summary>
    /// A speed of 0 also clears IsWalking; IsfaceLeft picks the unflipped scale, otherwise x is
    /// mirrored.
    /// </summary>
    public void SetWalking(float newspeed, bool IsfaceLeft = true)
    {
        if (newspeed == 0)
        {
            anime.SetBool("IsWalking", false);
            this.Speed = 0;
        } else
        {
            anime.SetBool("IsWalking", true);
            this.Speed = newspeed;
        }

        if (IsfaceLeft)
        {
            transform.localScale = Vector3.one;
        } else
        {
            transform.localScale = new Vector3(-1, 1);
        }
    }

    public void SetBuyFood(bool state)
    {
        this.anime.SetBool("IsBuyingFood", state);
    }

    public void SetWaiting(bool state)
    {
        this.anime.SetBool("IsWaiting", state);
    }
}
