/*
 * Plays one of three chapter-two ending sequences by driving Fungus flowchart blocks and iTween
 * color fades. Start caches the scene UI, makes the overlay art transparent, and picks the piano
 * or radio set from GameController state. It also passes that choice to the flowchart and unlocks
 * album entries. When the flowchart calls OnForeSayDone, MainHandle repeats the same tests to run
 * Handle1, Handle2 or Handle3. Each of these alternates dialogue blocks with fades, pausing in
 * WaitTalk until the flowchart calls TalkDone. NextLevel records the ending, saves, and returns to
 * the Title scene.
 */
using System.Collections;
using UnityEngine;

public class EndingController_21 : MonoBehaviour {
	private Fungus.Flowchart mainflow;

	private bool IsOptionUICanControl = true;

	private GameObject OptionUI;

	private Vector3 OptionUIOriginalPos;

	private GameObject menudialog;

	private GameObject saydialog;

	private bool m_MenuDialogState;

	public GameObject Container;

	public GameObject Room;

	public GameObject piano_Room;

	public GameObject piano_Container;

	public GameObject radio_Room;

	public GameObject radio_Container;

	private bool IsPiano;

	private bool IsWaitingTalk;

	/// <summary>
	/// Caches the flowchart on this object and, by name, the option panel (first child of
	/// "OptionUIObj") and both dialogs. The pause, resume and sequence methods dereference these,
	/// so Start runs this before anything else.
	/// </summary>
	private void DeafualtStartHandle()
	{
		mainflow = GetComponent<Fungus.Flowchart>();
		OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
		menudialog = GameObject.Find("MenuDialog");
		saydialog = GameObject.Find("SayDialog");
		OptionUIOriginalPos = OptionUI.transform.position;
	}

	/// <summary>
	/// Does nothing unless IsOptionUICanControl is true. Otherwise it refreshes and shows the
	/// option panel, freezes the say dialog's writer and input if it is visible, and hides the menu
	/// dialog.
	/// </summary>
	public void OnGamePause()
	{
		if (IsOptionUICanControl)
		{
			GameController._instance.IsGamePaused = true;
			OptionUI.GetComponent<OptionController>().UpdateSlider();
			OptionUI.SetActive(true);
			if (saydialog.activeSelf)
			{
				saydialog.GetComponent<Fungus.Writer>().Paused = true;
				saydialog.GetComponent<Fungus.DialogInput>().enabled = false;
			}
			// Recorded before hiding the menu dialog so OnGameStart can restore it; reading it
			// afterwards would always give false.
			m_MenuDialogState = menudialog.activeSelf;
			menudialog.SetActive(false);
		}
	}

	private void SetOptionUINotActive()
	{
		OptionUI.SetActive(false);
	}

	private void SetOptionUICanControl()
	{
		IsOptionUICanControl = true;
	}

	/// <summary>
	/// Reverses OnGamePause: resumes the writer and input if the say dialog is visible, restores
	/// the saved menu-dialog visibility, re-enables the flowchart and hides the panel.
	/// </summary>
	public void OnGameStart()
	{
		if (IsOptionUICanControl)
		{
			if (saydialog.activeSelf)
			{
				saydialog.GetComponent<Fungus.Writer>().Paused = false;
				saydialog.GetComponent<Fungus.DialogInput>().enabled = true;
			}
			GameController._instance.IsGamePaused = false;
			menudialog.SetActive(m_MenuDialogState);
			mainflow.enabled = true;
			OptionUI.SetActive(false);
		}
	}

	public void BackToTitle()
	{
		// Clears the shared pause flag, which OnGamePause may have set, before leaving the scene.
		GameController._instance.IsGamePaused = false;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
	}

	private void Start()
	{
		DeafualtStartHandle();
		// Container starts fully transparent so the Handle sequences can fade it in.
		MySetNoColor(Container);
		// An end level of 1 gives the radio set, and so does a failed level 22. Only a successful
		// level 22 with any other end level gives the piano set. MainHandle must keep these same
		// tests in the same order.
		if (GameController._instance.Chapter2EndLevel == 1)
		{
			IsPiano = false;
		}
		else if (!GameController._instance.IsLevel22Success)
		{
			IsPiano = false;
		}
		else
		{
			IsPiano = true;
		}
		// Lets flowchart blocks branch on the same piano/radio choice.
		mainflow.SetBooleanVariable("IsPiano", IsPiano);
		// The unused set is deactivated, and the chosen set starts transparent for its later
		// fade-in.
		if (IsPiano)
		{
			radio_Room.SetActive(false);
			radio_Container.SetActive(false);
			MySetNoColor(piano_Container);
			MySetNoColor(piano_Room);
		}
		else
		{
			piano_Container.SetActive(false);
			piano_Room.SetActive(false);
			MySetNoColor(radio_Container);
			MySetNoColor(radio_Room);
		}
		GameController._instance.UnLockAlbum(2, 8);
		GameController._instance.UnLockAlbum(2, 9);
		GameController._instance.UnLockAlbum(2, 10);
	}

	public void NextLevel()
	{
		// Index 0 marks this ending before both saves run and the Title scene loads.
		GameController._instance.Chapter2_Ending[0] = true;
		GameController._instance.SaveEndingData();
		GameController._instance.SaveDataToDisk();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
	}

	public void OnForeSayDone()
	{
		StartCoroutine(MainHandle());
	}

	public void LoadDataFromGameControl()
	{
	}

	public void SaveDataFromGameControl()
	{
	}

	/// <summary>
	/// Handle1 and Handle2 fade the same radio objects and differ only in block names. Handle3 uses
	/// the piano objects.
	/// </summary>
	private IEnumerator MainHandle()
	{
		if (GameController._instance.Chapter2EndLevel == 1)
		{
			yield return StartCoroutine(Handle1());
		}
		else if (!GameController._instance.IsLevel22Success)
		{
			yield return StartCoroutine(Handle2());
		}
		else
		{
			yield return StartCoroutine(Handle3());
		}
	}

	/// <summary>
	/// Fades are not awaited, so each wait counts from when the fades begin. For example, a 2 s
	/// fade followed by 3.5 s holds the finished state for 1.5 s. The sequence ends with the second
	/// dialogue, a 1 s pause, then EndBlock.
	/// </summary>
	private IEnumerator Handle1()
	{
		mainflow.ExecuteBlock("BreakFrist");
		yield return StartCoroutine(WaitTalk());
		MyFadeIn(Container, 2f);
		MyFadeIn(radio_Container, 2f);
		MyFadeOut(Room, 2f);
		yield return new WaitForSeconds(3.5f);
		MyFadeOut(radio_Container, 2f);
		yield return new WaitForSeconds(3f);
		MyFadeIn(Room, 2f);
		MyFadeOut(Container, 2f);
		yield return new WaitForSeconds(3.5f);
		MyFadeIn(radio_Room, 2f);
		yield return new WaitForSeconds(4f);
		mainflow.ExecuteBlock("BreakFrist2");
		yield return StartCoroutine(WaitTalk());
		yield return new WaitForSeconds(1f);
		mainflow.ExecuteBlock("EndBlock");
	}

	private IEnumerator Handle2()
	{
		mainflow.ExecuteBlock("BreakAfter");
		yield return StartCoroutine(WaitTalk());
		MyFadeIn(Container, 2f);
		MyFadeIn(radio_Container, 2f);
		MyFadeOut(Room, 2f);
		yield return new WaitForSeconds(3.5f);
		MyFadeOut(radio_Container, 2f);
		yield return new WaitForSeconds(3f);
		MyFadeIn(Room, 2f);
		MyFadeOut(Container, 2f);
		yield return new WaitForSeconds(3.5f);
		MyFadeIn(radio_Room, 2f);
		yield return new WaitForSeconds(4f);
		mainflow.ExecuteBlock("BreakAfter2");
		yield return StartCoroutine(WaitTalk());
		yield return new WaitForSeconds(1f);
		mainflow.ExecuteBlock("EndBlock");
	}

	private IEnumerator Handle3()
	{
		mainflow.ExecuteBlock("BreakAfter");
		yield return StartCoroutine(WaitTalk());
		MyFadeIn(Container, 2f);
		MyFadeIn(piano_Container, 2f);
		MyFadeOut(Room, 2f);
		yield return new WaitForSeconds(3.5f);
		MyFadeOut(piano_Container, 2f);
		yield return new WaitForSeconds(3f);
		MyFadeIn(Room, 2f);
		MyFadeOut(Container, 2f);
		yield return new WaitForSeconds(3.5f);
		MyFadeIn(piano_Room, 2f);
		yield return new WaitForSeconds(4f);
		mainflow.ExecuteBlock("BreakAfter2");
		yield return StartCoroutine(WaitTalk());
		yield return new WaitForSeconds(1f);
		mainflow.ExecuteBlock("EndBlock");
	}

	/// <summary>
	/// Raises the flag, then checks it once per frame until TalkDone clears it. TalkDone must
	/// arrive after this coroutine starts, because any earlier call is overwritten here.
	/// </summary>
	private IEnumerator WaitTalk()
	{
		IsWaitingTalk = true;
		while (true)
		{
			if (!IsWaitingTalk)
			{
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Linearly tweens the object's color to white with alpha 0 over time seconds; MyFadeIn tweens
	/// it to opaque white.
	/// </summary>
	private void MyFadeOut(GameObject obj, float time = 1f)
	{
		iTween.ColorTo(obj, iTween.Hash("color", new Color(1f, 1f, 1f, 0f), "time", time, "easetype", iTween.EaseType.linear));
	}

	private void MyFadeIn(GameObject obj, float time = 1f)
	{
		iTween.ColorTo(obj, iTween.Hash("color", Color.white, "time", time, "easetype", iTween.EaseType.linear));
	}

	/// <summary>
	/// Applies transparent white at once, with zero duration.
	/// </summary>
	private void MySetNoColor(GameObject obj)
	{
		iTween.ColorUpdate(obj, new Color(1f, 1f, 1f, 0f), 0f);
	}

	/// <summary>
	/// Called from the flowchart to end the current WaitTalk.
	/// </summary>
	public void TalkDone()
	{
		IsWaitingTalk = false;
	}

	public void LocalazationHandle()
	{
		// Copies the current language into the flowchart's "Language" string variable.
		mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
	}
}
