/*
 * Plays one fixed ending sequence in which the Girl and Boy art appear between three flowchart
 * dialogue blocks. Start caches the scene UI, makes both characters transparent and unlocks two
 * album entries. When the flowchart calls OnForeSayDone, MainHandle fades away the AllBlack cover
 * and runs each dialogue block. It waits in WaitTalk until the flowchart calls TalkDone before
 * each fade-in. Pause and resume handling toggles the option panel and freezes the dialogs.
 */
using System.Collections;
using UnityEngine;

public class EndingController_22 : MonoBehaviour {
	private Fungus.Flowchart mainflow;

	private bool IsOptionUICanControl = true;

	private GameObject OptionUI;

	private Vector3 OptionUIOriginalPos;

	private GameObject menudialog;

	private GameObject saydialog;

	private bool m_MenuDialogState;

	public GameObject Girl;

	public GameObject Boy;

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
	/// Only acts while IsOptionUICanControl is true; it saves the menu dialog's visibility before
	/// hiding it so OnGameStart can restore it.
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
		// Both characters start transparent so MainHandle can fade them in.
		MySetNoColor(Boy);
		MySetNoColor(Girl);
		GameController._instance.UnLockAlbum(2, 11);
		GameController._instance.UnLockAlbum(2, 12);
	}

	public void NextLevel()
	{
		// Index 1 marks this ending; both saves run before the Title scene loads.
		GameController._instance.Chapter2_Ending[1] = true;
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
	/// AllBlack fades out over 1 s and is followed by a 0.5 s hold. Each character fade takes 1.5 s
	/// and is followed by 2 s before the next block, so it finishes 0.5 s before the dialogue
	/// starts.
	/// </summary>
	private IEnumerator MainHandle()
	{
		MyFadeOut(AllBlack, 1f);
		yield return new WaitForSeconds(1.5f);
		mainflow.ExecuteBlock("talk1");
		yield return StartCoroutine(WaitTalk());
		MyFadeIn(Girl, 1.5f);
		yield return new WaitForSeconds(2f);
		mainflow.ExecuteBlock("talk2");
		yield return StartCoroutine(WaitTalk());
		MyFadeIn(Boy, 1.5f);
		yield return new WaitForSeconds(2f);
		mainflow.ExecuteBlock("talk3");
		yield return StartCoroutine(WaitTalk());
		yield return new WaitForSeconds(1f);
		mainflow.ExecuteBlock("EndBlock");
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

	/// <summary>
	/// Zero-duration color change to transparent white.
	/// </summary>
	private void MySetNoColor(GameObject obj)
	{
		iTween.ColorUpdate(obj, new Color(1f, 1f, 1f, 0f), 0f);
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
