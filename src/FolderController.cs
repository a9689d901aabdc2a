/*
 * Keeps a point count shown as "score / maxscore": OnStoreEnter plays the Folder animation, then
 * adds or removes one point with a matching sound and clamps the result to the range 0 to
 * maxscore.
 */
using UnityEngine;
using UnityEngine.UI;


public class FolderController : MonoBehaviour
{

    public int score = 0;
    public int maxscore = 0;

    public Text scoretext;

    private void Start()
    {
        UpdatescoreUI();
    }

    public void OnStoreEnter(bool IsGoodStore)
    {
        GetComponent<Animator>().Play("Folder");


        if (IsGoodStore)
        {
            score++;
            MySEController._instance.PlaySE(MySEController.AudioKey.Level3_GetPoint, false);
            // Clamping comes after the sound, so with maxscore 5 and score 5 the gain sound still
            // plays and the score stays at 5.
            if (score > maxscore)
            {
                score = maxscore;
            }
        }
        else
        {
            score--;
            MySEController._instance.PlaySE(MySEController.AudioKey.Level3_LostPoint, false);
            if (score < 0)
            {
                score = 0;
            }
        }

        UpdatescoreUI();
    }

    public void UpdatescoreUI()
    {
        scoretext.text = score.ToString() + " / " + maxscore.ToString();
    }
}
