/*
 * Sends a store object to its folder, either on click or when other code calls MoveToFolder, then
 * hides it and tells the folder whether it was a good store. While IsWaittingPlayerClick is set, a
 * click only sets IsPlayerClicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreController : MonoBehaviour
{
    public bool IsCanClick = true;
    public bool IsGoodStore;
    float movespeed = 5.0f;

    public GameObject folder;

    public bool IsWaittingPlayerClick = false;
    public bool IsPlayerClicked = false;

    private void OnMouseDown()
    {
        if (GameController._instance.IsGamePaused == true)
        {
            return;
        }

        if (IsCanClick)
        {

            if (IsWaittingPlayerClick)
            {
                IsPlayerClicked = true;
            }
            else
            {
                MoveToFolder();

            }
        }
    }

    #region 外部调用
    public void MoveToFolder()
    {
        // Stopping the body and disabling the collider keep physics off the tween path and stop
        // further OnMouseDown calls.
        IsCanClick = false;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<BoxCollider2D>().enabled = false;

        if(GetComponent<Animator>() != null)
        {
            Destroy(GetComponent<Animator>());
        }

        iTween.ScaleTo(gameObject, 
            iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1.0f), 
            "speed", 0.5f, 
            "looptype", iTween.LoopType.pingPong));

        // iTween calls OnMoveToFolderDone by name on this object when the move ends; the ping-pong
        // scale pulse runs during the flight.
        iTween.MoveTo(gameObject, 
            iTween.Hash("position",folder.transform.position , 
            "speed", movespeed,
            "easetype",iTween.EaseType.easeInCubic,
            "oncomplete", "OnMoveToFolderDone"));
    }

    void OnMoveToFolderDone()
    {
        gameObject.SetActive(false);
        folder.GetComponent<FolderController>().OnStoreEnter(IsGoodStore);
    }

    public void KillSelf()
    {
        Destroy(gameObject);
    }
    #endregion

}
