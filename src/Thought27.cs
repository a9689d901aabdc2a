/*
 * Shows a thought bubble that cycles through three pairs of sprite and localized text. Init must
 * run before Update does anything: it creates the text object from a Resources prefab under the
 * given canvas, loads the three strings and shows State1. After that, each frame copies the
 * bubble's world position and rotation onto the text. Once StateSwitchTime seconds pass, the state
 * steps from 1 to 2 to 3 and back to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class Thought27 : MonoBehaviour {
      
	public enum ThoughtState
	{
		State1,
		State2,
		State3
	}

	string ThoughtId = "1";
	float StateSwitchTime = 4f;

	public Sprite Sprite1;
	public Sprite Sprite2;
	public Sprite Sprite3;

	string str_1;
	string str_2;
	string str_3;

	GameObject TextObj;

	Text mText;
	bool IsInited = false;

	GameObject mCanvas;

	float LastStateChangeTime;
	ThoughtState state;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		if (IsInited == true) {
			TextHandle ();

			if (Time.time - LastStateChangeTime > StateSwitchTime) {
				switch (state) {
				case ThoughtState.State1:
					ChangeState (ThoughtState.State2);
					break;
				case ThoughtState.State2:
					ChangeState (ThoughtState.State3);
					break;
				case ThoughtState.State3:
					ChangeState (ThoughtState.State1);
					break;
				default:
					break;
				}
			}
		}

	}

	public void Init(string id, GameObject thoughtcanvas,float stateswitchtime = 4f)
	{
		ThoughtId = id;
		mCanvas = thoughtcanvas;
		TextObj = Instantiate (Resources.Load ("Level27_ThoughtText") as GameObject);
		TextObj.transform.SetParent (mCanvas.transform, false);
		mText = TextObj.GetComponent<Text> ();



		// Keys join the prefix, the id and the state number; for example, id "3" gives
		// Level27.thought3.1 through Level27.thought3.3.
		string prename = "Level27.thought";
		str_1 = LanguageManager.Instance.GetTextValue (prename + ThoughtId + ".1");
		str_2 = LanguageManager.Instance.GetTextValue (prename + ThoughtId + ".2");
		str_3 = LanguageManager.Instance.GetTextValue (prename + ThoughtId + ".3");

		IsInited = true;
		StateSwitchTime = stateswitchtime;
		ChangeState (ThoughtState.State1);
	}

	void TextHandle()
	{
		mText.rectTransform.position = this.transform.position;
		mText.rectTransform.rotation = this.transform.rotation;
	}

	void ChangeState(ThoughtState newstate)
	{
		switch (newstate) {
		case ThoughtState.State1:
			mText.text = str_1;
			GetComponent<SpriteRenderer> ().sprite = Sprite1;
			break;
		case ThoughtState.State2:
			mText.text = str_2;
			GetComponent<SpriteRenderer> ().sprite = Sprite2;
			break;
		case ThoughtState.State3:
			mText.text = str_3;
			GetComponent<SpriteRenderer> ().sprite = Sprite3;
			break;
		}

		state = newstate;
		// Resetting the time here restarts the countdown to the next switch in Update.
		LastStateChangeTime = Time.time;
	}
}
