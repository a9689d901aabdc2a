/*
 * Disables its collider against repeat clicks, fades to clear over one second, and plays a sound.
 */
using UnityEngine;

public class ItemBeClicked : MonoBehaviour {
	
	public void OnItemBeClicked()
    {     
        GetComponent<BoxCollider2D>().enabled = false;
        iTween.ColorTo(gameObject, Color.clear, 1f);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level9_SaoDi);
    }
}
