/*
 * Runs a Ferris wheel level driven by a Fungus flowchart. Start gathers the sprites of two light
 * containers into one hidden array, records the background layers' positions and the starting
 * circle offset, and blocks wheel clicks. MainHandle alternates flowchart blocks with WaitPlayer,
 * which returns when TalkDone or ClickWheel clears IsWaitingPlayerInput or when OnGameDone sets
 * IsEndGame. After the background swap it starts a slow iTween rotation and three coroutines that
 * run alongside it: a timed fade to black, per-frame parallax and background fading, and staggered
 * light switching. IsEndGame then suppresses the later menu and fail steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fungus;

public class LevelController_28 : MonoBehaviour {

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
		var lights1 = lights_container1.GetComponentsInChildren<SpriteRenderer> ();
		var lights2 = lights_container2.GetComponentsInChildren<SpriteRenderer> ();
		// Lights from the first container fill the front of the array and the second container's
		// follow. For example, 3 and 2 sprites give indices 0-2 and 3-4, where the latter read
		// lights2[i - 3].
		lights = new GameObject[lights1.Length + lights2.Length];
		for (int i = 0; i < lights1.Length; i++) {
			lights [i] = lights1 [i].gameObject;
			lights [i].SetActive (false);
		}

		for (int i = lights1.Length; i < lights.Length; i++) {
			lights [i] = lights2 [i - lights1.Length].gameObject;
			lights [i].SetActive (false);
		}
		GameController._instance.SetChapter2MaxLevel (8);

		GameController._instance.UnLockAlbum (2, 4);

		// The baseline circle offset at the starting angle. CalculateFerrisWheelMove subtracts it,
		// so every layer begins at its recorded position.
		OriginalDeltaPos = GetDeltaPosByFakeAngle (FarrisWheelRotateSpot.transform.rotation.eulerAngles.z);
		Bg_Building1_OringalPos = Bg_Building1.transform.position;
		Bg_Building2_OringalPos = Bg_Building2.transform.position;
		Bg_Moutain_OringalPos = Bg_Moutain.transform.position;
		TallBuilding_OringalPos = TallBuilding.transform.position;

		Wheel.IsCanClick = false;
	}

	/// <summary>
	/// On failure it also records 8 as Chapter2EndLevel, then chooses the ending from the
	/// flowchart's IsTalked variable.
	/// </summary>
	public void NextLevel()
	{
		if (mainflow.GetBooleanVariable ("IsSuccess") == true) {
			SceneManager.LoadScene ("level2-9");
		} else {
			GameController._instance.Chapter2EndLevel = 8;
			if (mainflow.GetBooleanVariable ("IsTalked") == true) {
				SceneManager.LoadScene ("Level2_Ending2");
			} else {
				SceneManager.LoadScene ("Level2_Ending1");
			}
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


	IEnumerator MainHandle()
	{
		iTween.ColorTo (allblack, new Color (1, 1, 1, 0), 1f);

		mainflow.ExecuteBlock ("talk1");
		yield return StartCoroutine (WaitPlayer ());
		// Listening starts before clicks are enabled. ClickWheel both ends the following wait and
		// disables further clicks.
		MyEventManager.StartListening ("wheel", ClickWheel);

		Wheel.IsCanClick = true;
		yield return StartCoroutine (WaitPlayer ());
		mainflow.ExecuteBlock ("talk2");
		yield return StartCoroutine (WaitPlayer ());

		iTween.ColorTo (allblack, new Color (1, 1, 1, 1), 1f);
		yield return new WaitForSeconds (1.5f);


		BG1container.SetActive (false);
		BG2container.SetActive (true);

		// Both figures are set transparent here, so OnGrilsHand and Breakup fade them in from
		// nothing.
		SetNoColor (People2);
		SetNoColor (People_Breakup);

		iTween.ColorTo (allblack, new Color (1, 1, 1, 0), 1f);

		// iTween's RotateBy counts whole turns, so -0.3 is 108 degrees in the negative direction
		// around world Z, spread linearly over 120 seconds.
		iTween.RotateBy(FarrisWheelRotateSpot, iTween.Hash("z",-0.3f,"time",120f,"easetype",iTween.EaseType.linear,"space",Space.World));

		// None of these three coroutines is awaited. The fade begins 110 seconds in, during the
		// 120-second rotation.
		StartCoroutine (BlackFadeInHandle(110));
		StartCoroutine (updateFerrisWheelMove ());
		StartCoroutine (TurnOnAllLight (20f, 15f));

		yield return new WaitForSeconds (10f);

		mainflow.ExecuteBlock ("talk3");
		yield return StartCoroutine (WaitPlayer ());
		// IsEndGame may have been set during talk3; if so, the menu and its girlhand listener are
		// skipped.
		if (IsEndGame == false) {
			MyEventManager.StartListening ("girlhand", OnGrilsHand);
			mainflow.ExecuteBlock ("Menu");
		}
	}

	public void SunSet()
	{
		iTween.ColorTo (BG1_1, new Color (1, 1, 1, 0), 3f);
	}

	public void TalkDone()
	{
		IsWaitingPlayerInput = false;
	}

	/// <summary>
	/// Does nothing once the game has ended. Otherwise it hides the menu, crossfades People1 into
	/// People2 and runs the success block.
	/// </summary>
	void OnGrilsHand()
	{
		if (IsEndGame == true)
			return;
		menudialog.SetActive (false);
		MyColorFadeOut (People1);
		MyColorFadeIn (People2);
		mainflow.ExecuteBlock ("SucessBlock");
	}

	void ClickWheel()
	{
		IsWaitingPlayerInput = false;
		Wheel.IsCanClick = false;
	}

	/// <summary>
	/// The flag is set first, so only a clear that happens after this call can end the wait.
	/// </summary>
	IEnumerator WaitPlayer()
	{
		IsWaitingPlayerInput = true;
		while (true) {
			if (IsEndGame == true || IsWaitingPlayerInput == false) {
				break;
			}
			yield return new WaitForEndOfFrame ();
		}
	}


	IEnumerator TurnOnAllLight(float time, float delay)
	{
		yield return new WaitForSeconds (delay);
		var starttime = Time.time;
		// Spreads the lights evenly over the given time. For example, time 20 with 40 lights gives
		// 0.5-second steps: light i turns on once more than i*0.5 seconds have passed, and the
		// last one just after 19.5 seconds.
		float secondsPerLight = time / lights.Length;
		int i = 0;
		while (true) {
			var t = Time.time - starttime;
			var checktime = i * secondsPerLight;
			if (t > checktime) {
				//turnon
				lights [i].SetActive (true);
				i++;
				if (i > lights.Length - 1) {
					break;
				}
				// continue skips the frame wait, so after a long frame several overdue lights turn
				// on at once.
				continue;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	void OnWheelMoveDone()
	{
		if (IsEndGame == false) {
			mainflow.ExecuteBlock ("FailBlock2");
		}
	}

	public void OnGameDone()
	{
		IsEndGame = true;
	}

	void CalculateFerrisWheelMove()
	{

		// Each layer moves opposite to the change in the circle offset, scaled by its own factor,
		// so layers with larger factors shift further.
		Vector3 delta = GetDeltaPosByFakeAngle(FarrisWheelRotateSpot.transform.rotation.eulerAngles.z) - OriginalDeltaPos;
		Bg_Building1.transform.position = Bg_Building1_OringalPos - delta * Bg_Building1_SpeedFactor;
		Bg_Building2.transform.position = Bg_Building2_OringalPos - delta * Bg_Building2_SpeedFactor;
		Bg_Moutain.transform.position = Bg_Moutain_OringalPos - delta * Bg_Moutain_SpeedFactor;
		TallBuilding.transform.position = TallBuilding_OringalPos - delta * TallBuilding_SpeedFactor;
	}

	/// <summary>
	/// Returns a point on a circle whose radius is the wheel-to-pivot distance, at the given angle
	/// less 80 degrees. For example, angle 170 and radius 2 give (0, 2).
	/// </summary>
	Vector2 GetDeltaPosByFakeAngle(float angle)
	{
		var newangle = angle - 80f;
		var radius = Vector3.Distance (FarrisWheel.transform.position, FarrisWheelRotateSpot.transform.position);
		return new Vector2 (Mathf.Cos (newangle * Mathf.Deg2Rad) * radius, Mathf.Sin (newangle * Mathf.Deg2Rad) * radius);
	}

	/// <summary>
	/// Nothing inside this loop ends it, so it repeats every frame for as long as the coroutine is
	/// alive.
	/// </summary>
	IEnumerator updateFerrisWheelMove()
	{
		while (true) {
			CalculateFerrisWheelMove ();
			UpdateBgColor ();
			yield return new WaitForEndOfFrame ();
		}
	}

	void UpdateBgColor()
	{
		var angle = FarrisWheelRotateSpot.transform.rotation.eulerAngles.z;

		// At z 310, delta is 0 and the layers are opaque white. At about 283, delta is 0.5 and
		// they are half transparent. Near 256 and below, delta reaches 1 and Lerp's clamp keeps
		// them fully transparent, just as the clamp keeps them opaque above 310.
		var delta = (310f - angle) / 54.000004f;

		var c = Color.Lerp (Color.white,new Color(1,1,1,0), delta);
		Bg_Building1.GetComponent<SpriteRenderer> ().color = c;
		Bg_Building2.GetComponent<SpriteRenderer> ().color =c;
		Bg_Moutain.GetComponent<SpriteRenderer> ().color = c;
		TallBuilding.GetComponent<SpriteRenderer> ().color = c;
		BG2_1.GetComponent<SpriteRenderer> ().color =c;
		FarrisWheel.GetComponent<SpriteRenderer> ().color =c;
	}

	void MyColorFadeIn(GameObject obj,float t = 1f)
	{
		iTween.ColorTo (obj, new Color (1, 1, 1, 1), t);
	}

	void MyColorFadeOut(GameObject obj, float t = 1f)
	{
		iTween.ColorTo (obj, new Color (1, 1, 1, 0), t);
	}

	/// <summary>
	/// Applies transparent white through iTween with zero time.
	/// </summary>
	void SetNoColor(GameObject obj)
	{
		iTween.ColorUpdate (obj, new Color (1, 1, 1, 0), 0);
	}

	void MyColorTo(GameObject obj, Color c, float time = 1f)
	{
		iTween.ColorTo (obj, iTween.Hash ("color", c, "time", time,"easetype",iTween.EaseType.linear));
	}

	IEnumerator BlackFadeInHandle(float t)
	{
		yield return new WaitForSeconds (t);

		// If the game is still running at 110 seconds, the girlhand choice is withdrawn and the
		// menu is cleared before the fade to black.
		if (IsEndGame == false) {
			MyEventManager.StopListening ("girlhand", OnGrilsHand);
			menudialog.GetComponent<MenuDialog> ().Clear ();
		}
		
		iTween.ColorTo (allblack, new Color (1, 1, 1, 1), 2f);

		yield return new WaitForSeconds (3f);
		// The fail block runs 3 seconds later only if IsEndGame is still false, so an ending
		// reached during the fade takes precedence.
		if (IsEndGame == false) {
			mainflow.ExecuteBlock ("FailBlock2");
		}
	}

	public void AllBlackFadeIn()
	{
		iTween.ColorTo (allblack, new Color (1, 1, 1, 1), 2f);
	}

	public void Breakup()
	{
		MyColorFadeOut (People1);
		MyColorFadeIn (People_Breakup);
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

	public GameObject allblack;
	public GameObject BG1container;
	public GameObject BG2container;
	public GameObject BG1_1;

	public Level3ClickableItem Wheel;

	public GameObject Bg_Building1;
	public GameObject Bg_Building2;
	public GameObject Bg_Moutain;
	public GameObject TallBuilding;

	public GameObject BG2_1;

	public float Bg_Building1_SpeedFactor;
	public float Bg_Building2_SpeedFactor;
	public float Bg_Moutain_SpeedFactor;
	public float TallBuilding_SpeedFactor;

	public GameObject FarrisWheelRotateSpot;
	public GameObject FarrisWheel;

	Vector2 OriginalDeltaPos;

	Vector3 Bg_Building1_OringalPos;
	Vector3 Bg_Building2_OringalPos;
	Vector3 Bg_Moutain_OringalPos;
	Vector3 TallBuilding_OringalPos;

	public GameObject lights_container1;
	public GameObject lights_container2;

	public GameObject People1;
	public GameObject People2;
	public GameObject People_Breakup;

	GameObject[] lights;

	/// <summary>
	/// Set by OnGameDone. WaitPlayer, OnGrilsHand, MainHandle and the timed fail path all check it.
	/// </summary>
	bool IsEndGame;
}
