/*
 * Plays a timed ending that peels away a black cover and three layered objects, then hands control
 * to a flowchart block. Start only caches the scene UI and unlocks one album entry. When the
 * flowchart calls OnForeSayDone, MainHandle fades each object out in turn without waiting on
 * dialogue. It then snaps AllBlack back to opaque and runs the "Talk" block. Pause and resume
 * handling toggles the option panel and freezes the dialogs.
 */
using System.Collections;
using UnityEngine;

public class EndingController_23 : MonoBehaviour {
	private Fungus.Flowchart mainflow;

	private bool IsOptionUICanControl = true;

	private GameObject OptionUI;

	private Vector3 OptionUIOriginalPos;

	private GameObject menudialog;

	private GameObject saydialog;

	private bool m_MenuDialogState;

	public GameObject Obj1;

	public GameObject Obj2;

	public GameObject Obj3;

	public GameObject AllBlack;

	private bool IsWaitingTalk;

	/// <summary>
	/// Must run before any other method, since pause, resume and the sequence use the cached
	/// flowchart and dialogs.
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
	/// Only acts while IsOptionUICanControl is true; it records the menu dialog's visibility before
	/// hiding it for OnGameStart to restore.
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
	/// Resumes the writer and input only if the say dialog is visible, restores the saved menu
	/// state and re-enables the flowchart.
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
		GameController._instance.IsGamePaused = false;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
	}

	private void Start()
	{
		DeafualtStartHandle();
		// Obj1 to Obj3 are not reset here, so they keep their scene colors until MainHandle fades
		// them.
		GameController._instance.UnLockAlbum(2, 13);
	}

	public void NextLevel()
	{
		// Index 2 marks this ending; both saves run before the Title scene loads.
		GameController._instance.Chapter2_Ending[2] = true;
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
	/// Every fade lasts 1 s and the waits start with it. After AllBlack, 2 s of hold follow. Each
	/// object then gets 3 s of hold, so the objects begin vanishing at 3 s, 7 s and 11 s. At 15 s
	/// AllBlack turns opaque again, and "Talk" runs at 17 s.
	/// </summary>
	private IEnumerator MainHandle()
	{
		MyFadeOut(AllBlack, 1f);
		yield return new WaitForSeconds(3f);
		MyFadeOut(Obj1, 1f);
		yield return new WaitForSeconds(4f);
		MyFadeOut(Obj2, 1f);
		yield return new WaitForSeconds(4f);
		MyFadeOut(Obj3, 1f);
		yield return new WaitForSeconds(4f);
		MySetWhiteColor(AllBlack);
		yield return new WaitForSeconds(2f);
		mainflow.ExecuteBlock("Talk");
	}

	/// <summary>
	/// Polls once per frame until TalkDone clears the flag; a TalkDone made before this starts is
	/// overwritten.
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
	/// Linear color tween to transparent white; MyFadeIn tweens to opaque white.
	/// </summary>
	private void MyFadeOut(GameObject obj, float time = 1f)
	{
		iTween.ColorTo(obj, iTween.Hash("color", new Color(1f, 1f, 1f, 0f), "time", time, "easetype", iTween.EaseType.linear));
	}

	private void MyFadeIn(GameObject obj, float time = 1f)
	{
		iTween.ColorTo(obj, iTween.Hash("color", Color.white, "time", time, "easetype", iTween.EaseType.linear));
	}

	private void MySetNoColor(GameObject obj)
	{
		iTween.ColorUpdate(obj, new Color(1f, 1f, 1f, 0f), 0f);
	}

	/// <summary>
	/// Zero-duration switch to opaque white, the instant counterpart of MySetNoColor.
	/// </summary>
	private void MySetWhiteColor(GameObject obj)
	{
		iTween.ColorUpdate(obj, new Color(1f, 1f, 1f, 1f), 0f);
	}

	/// <summary>
	/// Called from the flowchart to release the waiting WaitTalk.
	/// </summary>
	public void TalkDone()
	{
		IsWaitingTalk = false;
	}

	public void LocalazationHandle()
	{
		mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
	}
}
