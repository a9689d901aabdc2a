using UnityEngine;

public class PointEffector27 : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		//Pointeffector 的位置總會跟著滑鼠走

		transform.position = Camera.main.ScreenToWorldPoint (ProMouse.Instance.GetLocalMousePosition());
		// Reset every frame, so the Inspector value is always overridden with 3.
		GetComponent<PointEffector2D> ().forceMagnitude = 3f;
	}
}
