using UnityEngine;

public class LockPosition : MonoBehaviour {
    RectTransform t;
    Vector3 originalpos;
	// Use this for initialization
	void Start () {
        t = GetComponent<RectTransform>();
        originalpos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        // Pins the element each frame to its world position at Start.
        if(t != null)
        t.position = originalpos;
    }
}
