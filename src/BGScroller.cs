/*
 * Scrolls this object right at speed units per second and snaps it back to its start once it has
 * moved one loop length, which gives a repeating background when the art tiles at that length.
 */
using UnityEngine;

public class BGScroller : MonoBehaviour {

    public float speed;
    Vector3 StartPos;
    Vector3 SwitchPos;

    public enum SwitchType { SwitchBySpriteSize,SwitchByDistanceToChild }
    public SwitchType switchtype;

	void Start () {
        StartPos = this.transform.position;

        // The loop length is the sprite's width, or the horizontal distance to the first child.
        // For example, a start x of 0 and a width of 10 make the object jump back once x passes
        // 10.
        switch (switchtype) {
            case SwitchType.SwitchBySpriteSize:
                float spritelength = this.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
                SwitchPos = this.transform.position + Vector3.right * spritelength;
                break;
            case SwitchType.SwitchByDistanceToChild:
                float length = Mathf.Abs(this.transform.GetChild(0).position.x - this.transform.position.x);
                SwitchPos = this.transform.position + Vector3.right * length;
                break;
        }
	}
	
	void Update () {
        this.transform.Translate(Vector3.right * speed * Time.deltaTime);
        if (this.transform.position.x > SwitchPos.x) {
            this.transform.position = StartPos;
        }
	}
}
