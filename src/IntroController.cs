/*
 * Loads the scene named in nextscene whenever OnAnimeEnd is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroController : MonoBehaviour {

    public string nextscene;

    public void OnAnimeEnd()
    {
        SceneManager.LoadScene(nextscene);
    }
}
