/*
 * Logs the distance between two objects' positions when M is pressed; the Vector2 conversion
 * ignores z.
 */
using UnityEngine;


public class MyPrintDistance : MonoBehaviour {

	public GameObject Obj1;
	public GameObject Obj2;

	
	// Update is called once per frame
	[ExecuteInEditMode]
	void Update () {
	
		if( Input.GetKeyDown(KeyCode.M) )
		{
			Debug.Log( Vector2.Distance( Obj1.transform.position, Obj2.transform.position ) );
		}
	}
}
