/*
 * Runs a scripted car level through a Fungus flowchart on the same GameObject. Start caches the
 * dialog and option UI objects, records the night scrollers' speeds and then stops them.
 * OnForeSayDone starts MainHandle, which spawns floating thoughts, switches to the night scene and
 * alternates flowchart blocks with polling on IsWaitingTalk, which TalkDone clears. A single
 * CarSpeed value drives the car's motion: CarSpeedTo ramps it and multiplies it into each recorded
 * scroller speed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fungus;

public class LevelController_27 : MonoBehaviour {

	/// <summary>
	/// Looks objects up by scene name, so OptionUIObj must exist and have the option panel as its
	/// first child. This must run before either pause handler uses these fields.
	/// </summary>
	void DeafualtStartHandle()
	{
		mainflow = GetComponent<Flowchart> ();
		OptionUI = GameObject.Find ("OptionUIObj").transform.GetChild (0).gameObject;
		menudialog = GameObject.Find ("MenuDialog");
		saydialog = GameObject.Find ("SayDialog");
		OptionUIOriginalPos = OptionUI.transform.position;
	}

	public void OnGamePause()
	{
		if (IsOptionUICanControl == false)
			return;
		GameController._instance.IsGamePaused = true;
		OptionUI.GetComponent<OptionController> ().UpdateSlider ();
		OptionUI.SetActive (true);
		if (saydialog.activeSelf == true) {
			saydialog.GetComponent<Writer> ().Paused = true;
			saydialog.GetComponent<DialogInput> ().enabled = false;
		}
		// Remembers whether the menu was showing, so OnGameStart can restore that state instead of
		// forcing the menu on.
		m_MenuDialogState = menudialog.activeSelf;
		menudialog.SetActive (false);
	}

	private void SetOptionUINotActive()
	{
		OptionUI.SetActive (false);
	}

	private void SetOptionUICanControl()
	{
		IsOptionUICanControl = true;
	}

	/// <summary>
	/// Undoes OnGamePause: it resumes the say dialog only if it is active, restores the saved menu
	/// visibility and re-enables the flowchart.
	/// </summary>
	public void OnGameStart()
	{
		if (IsOptionUICanControl == false)
			return;
		
		if (saydialog.activeSelf == true) {
			saydialog.GetComponent<Writer> ().Paused = false;
			saydialog.GetComponent<DialogInput> ().enabled = true;
		}
		GameController._instance.IsGamePaused = false;
		menudialog.SetActive (m_MenuDialogState);
		mainflow.enabled = true;
		OptionUI.SetActive (false);
	}

	public void BackToTitle()
	{
		GameController._instance.IsGamePaused = false;
		SceneManager.LoadScene ("Title");
	}

	void Start () 
	{
		DeafualtStartHandle ();
		GameController._instance.SetChapter2MaxLevel (7);
		wheelPosOringalWorlPos = wheelPos.transform.position.x;

		CarSpeed = 0;
		// Each factor is read before its speed is set to zero. CarSpeedTo later sets speed =
		// factor * CarSpeed, so a CarSpeed of 1 restores the original speed.
		NightObj_BuildingFactor = NightObj_Building.speed;
		NightObj_BuildingFactor2 = NightObj_Building2.speed;
		NightObj_LightFactor = NightObj_Light.speed;
		NightObj_Building.speed = 0;
		NightObj_Building2.speed = 0;
		NightObj_Light.speed = 0;
	}

	public void NextLevel()
	{
		if (mainflow.GetBooleanVariable ("IsSuccess") == true) {
			SceneManager.LoadScene ("level2-8");
		} else {
			SceneManager.LoadScene ("Level2_Ending1");
		}
	}

	public void OnForeSayDone()
	{
		StartCoroutine (MainHandle ());
	}

	public void LoadDataFromGameControl()
	{
	}

	public void SaveDataFromGameControl()
	{
	}


	/// <summary>
	/// Each wait sets IsWaitingTalk to true before it runs the block. This way a TalkDone that
	/// arrives while the block starts is not overwritten by a later assignment.
	/// </summary>
	IEnumerator MainHandle()
	{
		Addthought ("1");
		yield return new WaitForSeconds (4f);
		Addthought ("2", 3.5f, 1);
		Addthought ("3",4.5f,2);
		yield return new WaitForSeconds (4f);
		Addthought ("4", 4.5f, 2);
		Addthought ("5", 3.5f, 1);
		Addthought ("6");
		yield return new WaitForSeconds (4f);
		Addthought ("7", 4.5f);
		Addthought ("8", 3.5f, 1);
		Addthought ("9", 4f, 2);
		yield return new WaitForSeconds (15f);

		// Every spawned thought was added to Thoughts, so they can all be hidden together here.
		foreach (var thought in Thoughts) {
			thought.SetActive (false);
		}
		mainflow.ExecuteBlock ("StopMusic");

		ThoughtCanvas.SetActive (false);
		NightObjContainer.SetActive (true);
		DayObjContainer.SetActive (false);

		CarInside.GetComponent<Animator> ().Play ("Stop");
		CarInside.GetComponent<SpriteRenderer> ().sprite = CarNightSprite;
		MySEController._instance.PlaySE (MySEController.AudioKey.Level27_Cardoor,false);
		yield return new WaitForSeconds (1f);

		IsWaitingTalk = true;
		mainflow.ExecuteBlock ("Black1");

		while (IsWaitingTalk==true) {
			yield return new WaitForEndOfFrame ();
		}

		MySEController._instance.PlaySE (MySEController.AudioKey.Level27_CarIgnite,false);
		yield return new WaitForSeconds (MySEController._instance.GetSELength (MySEController.AudioKey.Level27_CarIgnite));
		MySEController._instance.PlaySE (MySEController.AudioKey.Level27_CarRun,true);
		// At 0.5 speed units per second, ramping from 0 to 1 takes about 2 seconds.
		yield return StartCoroutine (CarSpeedTo (1.0f,0.5f));

		CarInside.GetComponent<Animator> ().Play ("Move");
		IsWaitingTalk = true;
		mainflow.ExecuteBlock ("Black2");

		while (true) {
			var isWheelInPlace = false;
			var offset = 5f;
			// The accepted window is 1 unit wide and centred 5 units right of the starting x. For
			// example, a starting x of 2 accepts 6.5 < x < 7.5. The loop ends only when the wheel
			// is in this window and the talk has finished.
			var wheelmax = wheelPosOringalWorlPos + 0.5f + offset;
			var wheelmin = wheelPosOringalWorlPos - 0.5f + offset;
			if (wheelPos.transform.position.x > wheelmin && wheelPos.transform.position.x < wheelmax) {
				isWheelInPlace = true;
			}
			if (IsWaitingTalk==false && isWheelInPlace == true) {
				break;
			}
			yield return new WaitForEndOfFrame ();
		}

		var newwheel = Instantiate (wheelobj);
		newwheel.name = "wheel";
		newwheel.transform.position = wheelPos.transform.position;
		newwheel.transform.SetParent (NightObj_Building.transform);

		yield return new WaitForSeconds (4f);
		CarInside.GetComponent<Animator> ().Play ("Stop");
		// Slowing from 1 to 0 at 0.15 per second takes about 6.7 seconds before the sound is
		// stopped.
		yield return StartCoroutine (CarSpeedTo (0f, 0.15f));
		MySEController._instance.StopSE ();

		IsWaitingTalk = true;
		mainflow.ExecuteBlock ("Black3");
		while (IsWaitingTalk==true) {
			yield return new WaitForEndOfFrame ();
		}

		// The wheel event is subscribed only after the third talk, so only then can it lead to the
		// success block.
		MyEventManager.StartListening ("wheel",GoodEndHandle);
		mainflow.ExecuteBlock ("MenuBlock");
	}

	IEnumerator CarSpeedTo(float targetSpeed,float accelerate)
	{
		while (true) {
			// Approximately ends the loop even when MoveTowards lands a float step off, and
			// CarSpeed is then snapped to the exact target.
			if (Mathf.Approximately (CarSpeed, targetSpeed)) {
				CarSpeed = targetSpeed;
				NightObj_Building.speed = NightObj_BuildingFactor * CarSpeed;
				NightObj_Building2.speed = NightObj_BuildingFactor2 * CarSpeed;
				NightObj_Light.speed = NightObj_LightFactor * CarSpeed;
				break;
			}
			CarSpeed = Mathf.MoveTowards (CarSpeed, targetSpeed,Time.deltaTime*accelerate);
			NightObj_Building.speed = NightObj_BuildingFactor * CarSpeed;
			NightObj_Building2.speed = NightObj_BuildingFactor2 * CarSpeed;
			NightObj_Light.speed = NightObj_LightFactor * CarSpeed;
			yield return new WaitForEndOfFrame ();
		}
	}

	void Addthought(string id,float changethoughttime = 4f,int GeneratePos = 0)
	{
		// Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
		// picked.
		var thought = Instantiate (ThoughtOrigins [UnityEngine.Random.Range (0, ThoughtOrigins.Length)]);
		Thoughts.Add (thought);
		thought.GetComponent<Thought27> ().Init (id, ThoughtCanvas, changethoughttime);
		// The calls in MainHandle pass 0, 1 and 2 as GeneratePos.
		thought.transform.position = ThoughtGeneratePos [GeneratePos].transform.position;
		thought.GetComponent<Rigidbody2D> ().AddTorque (UnityEngine.Random.Range(-5f,5f));
	}

	public void BadEndHandle()
	{
		IsLevelEnded = true;
	}

	/// <summary>
	/// IsLevelEnded makes the success block run at most once, and never after BadEndHandle.
	/// </summary>
	private void GoodEndHandle()
	{
		if (IsLevelEnded == true) {
			return;
		}

		IsLevelEnded = true;
		mainflow.ExecuteBlock ("SucessBlock");
	}

	public void TalkDone()
	{
		IsWaitingTalk = false;
	}

	public void BlackFadeOut()
	{
		iTween.ColorTo (AllBlack, new Color (1, 1, 1, 0), 1f);
	}

	public void BlackFadeIn()
	{
		iTween.ColorTo (AllBlack, new Color (1, 1, 1, 1), 1f);
	}

	public void LocalazationHandle()
	{
		//set the string localization variabl
		mainflow.SetStringVariable("Language",LanguageManager.Instance.language);
	}

	Flowchart mainflow;
	GameObject OptionUI;
	Vector3 OptionUIOriginalPos;
	GameObject menudialog;
	GameObject saydialog;
	bool m_MenuDialogState;
	bool IsWaitingPlayerInput;
	bool IsOptionUICanControl = true;



	public GameObject DayObjContainer;
	public BGScroller DayObj_Tree;
	public BGScroller DayObj_Light;
	public BGScroller DayObj_Tower;


	public GameObject NightObjContainer;
	public BGScroller NightObj_Building;
	public BGScroller NightObj_Building2;
	public BGScroller NightObj_Light;

	private float CarSpeed;

	private float NightObj_BuildingFactor;
	private float NightObj_BuildingFactor2;
	private float NightObj_LightFactor;

	public GameObject[] ThoughtOrigins;
	public GameObject ThoughtCanvas;

	List<GameObject> Thoughts = new List<GameObject>();

	/// <summary>
	/// True while MainHandle is polling for a flowchart block to call back through TalkDone.
	/// </summary>
	bool IsWaitingTalk;

	public GameObject[] ThoughtGeneratePos;

	public GameObject wheelobj;
	public GameObject wheelPos;

	public GameObject CarInside;

	public Sprite CarNightSprite;

	float wheelPosOringalWorlPos;

	public GameObject AllBlack;

	bool IsLevelEnded;
}
