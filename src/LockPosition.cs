using UnityEngine;

public class LockPosition : MonoBehaviour {
    RectTransform rectTransform;
    Vector3 originalpos;
	// Use this for initialization
	void Start () {
        rectTransform = GetComponent<RectTransform>();
        originalpos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        // Pins the element each frame to its world position at Start.
        if(rectTransform != null)
        rectTransform.position = originalpos;
    }
}
