/*
 * Forwards a click on a gallery thumbnail to CgController, passing the first child's Image sprite
 * and this object's name, only while IsCanBeClick is set; SetSprite changes that same child's
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class CgButtonTrigger : MonoBehaviour {

    public CgController controller;
    public bool IsCanBeClick;
    Image targetImage;

    public void OnBeClicked() {
        if (!IsCanBeClick) {
            return;
        }
        if(targetImage == null) {
            targetImage = this.transform.GetChild(0).GetComponent<Image>();
        }
        controller.CgBeClicked(targetImage.sprite, this.gameObject.name);
    }

    public void SetSprite(Sprite newsprite) {
        if (targetImage == null) {
            targetImage = this.transform.GetChild(0).GetComponent<Image>();
        }
        targetImage.sprite = newsprite;
    }

}
