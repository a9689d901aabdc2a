/*
 * Example component holding a string and a delay, with a logging method and a coroutine that logs,
 * waits timeToWait seconds, then logs again.
 */
using UnityEngine;
using System.Collections;


public class CustomScript : MonoBehaviour
{
	public string myString = "";
	public float timeToWait = 5f;
	
	public void MyFunction()
	{
		Debug.Log ("Called my function");
	}
	
	public IEnumerator MyCoroutine()
	{
		Debug.Log ("Called my coroutine");
		yield return new WaitForSeconds(timeToWait);
		Debug.Log ("Coroutine finished");
	}
	
}
