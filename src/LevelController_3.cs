/*
 * Runs a restaurant-picking minigame level that is driven by a Fungus Flowchart, along with its
 * pause menu and score bookkeeping. OnPickResturantStart resets the score and starts MainHandler,
 * which plays the waves one after another. Early waves drop random good and bad store prefabs from
 * fixed slots and wait until all have fallen away. Later waves hide stores under cap objects,
 * shuffle them through the shared MagicCaps array, and wait for the player to click one.
 * SaveDataFromGameControl turns the FolderController score into a 0 to 4 grade on GameController,
 * while LoadDataFromGameControl and LocalazationHandle copy values into Flowchart variables.
 * OnGamePause and OnGameStart work as a pair, because resuming restores the menu dialog visibility
 * that pausing recorded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Fungus;

public class LevelController_3 : MonoBehaviour {

	/// <summary>
	/// Cached in Start, or lazily in LoadDataFromGameControl. The Success and GameOver blocks and
	/// the IsPerfectRecord and Language variables are all reached through it.
	/// </summary>
	Flowchart mainflow;

	/// <summary>
	/// Set only by IsReadyBeClicked; until then OnHidenObjClicked ignores every click.
	/// </summary>
	private bool IsCanBeClicked;
	/// <summary>
	/// Once true, OnHidenObjClicked never runs Success again. It is set either by a successful
	/// hidden-object click or by OnMenuBeClicked, so picking from the menu first disables the
	/// hidden object for good.
	/// </summary>
	private bool IsAlreadyBeClicked;
	/// <summary>
	/// Gates both OnGamePause and OnGameStart; it starts true, and SetOptionUICanControl sets it
	/// true again.
	/// </summary>
	bool IsOptionUICanControl=true;

	public GameObject OptionUI;
	Vector3 OptionUIOriginalPos;
	public GameObject menudialog;
	public GameObject saydialog;

	/// <summary>
	/// Prefab pools that each wave draws from with Random.Range(0, Length), whose upper bound is
	/// exclusive, so every entry can be picked and repeats are possible. Every spawned store needs
	/// a StoreController, and the falling waves also need a Rigidbody2D on it.
	/// </summary>
	public GameObject[] GoodStores;
	public GameObject[] BadStores;
	public GameObject folder;

	/// <summary>
	/// Template for the covering caps; each cap wave instantiates three or four copies.
	/// </summary>
	public GameObject MagicCap;
	/// <summary>
	/// Rebuilt by each cap wave, with index i holding the cap at the i-th slot from left to right.
	/// ExChangeProcess keeps this order after every swap, and the shuffle and open helpers address
	/// caps by these indices.
	/// </summary>
	public GameObject[] MagicCaps;

	/// <summary>
	/// Prefabs that PopUpObj instantiates after a delay while the caps are shuffling.
	/// </summary>
	public GameObject XunLeiPopUp;
	public GameObject KunPopUp;
	
	void Start ()
	{
		// The Flowchart must sit on this same GameObject.
		mainflow=GetComponent<Flowchart>();
		OptionUIOriginalPos=OptionUI.transform.position;

		// Unlocks an album entry just for reaching this level, before any play.
		GameController._instance.UnLockAlbum(1,3);
	}

	public void IsReadyBeClicked()
	{
		Debug.Log("IsReadyBeClicked");
		// Arms the hidden object; it is expected to be called from the Flowchart once the scene
		// allows the click.
		IsCanBeClicked=true;
	}

	public void OnMenuBeClicked()
	{
		// Marks the choice as made, so a later hidden-object click is ignored.
		IsAlreadyBeClicked=true;
	}

	public void OnHidenObjClicked()
	{
		// Clicks are dropped while the pause menu is open and after any choice has been made.
		if(IsAlreadyBeClicked || GameController._instance.IsGamePaused)
			return;
		
		if(IsCanBeClicked)
		{
			Debug.Log("IsReadyBeClicked");
			IsAlreadyBeClicked=true;
			// Setting the flag before running Success means repeated clicks can trigger the block
			// only once.
			mainflow.ExecuteBlock("Success");
		}
	}

	public void LoadDataFromGameControl()
	{
		if(mainflow==null)
		{
			// Guards against being called before Start has cached the Flowchart.
			mainflow=GetComponent<Flowchart>();
		}

		// Lets the Flowchart branch on whether a perfect run is already recorded.
		mainflow.SetBooleanVariable("IsPerfectRecord",GameController._instance.IsChapter3_FindResturantPerfectBefore);
	}

	public void SaveDataFromGameControl()
	{
		// The score is accumulated by FolderController as stores are moved into the folder.
		int finalscore=folder.GetComponent<FolderController>().score;

		// OnPickResturantStart clears this flag, so a freshly played round is always graded here.
		// The else branch is reached only when no round was started since a perfect one was
		// recorded.
		if(!GameController._instance.IsChapter3_FindResturantPerfectBefore)
		{
			//check perfect
			if(finalscore==folder.GetComponent<FolderController>().maxscore)
			{
				// A perfect score sets both flags and unlocks a second album entry. Because the
				// "Before" flag is now set, later saves skip grading.
				GameController._instance.IsChapter3_FindResturantPerfect=true;
				GameController._instance.IsChapter3_FindResturantPerfectBefore=true;
				GameController._instance.UnLockAlbum(1,19);
			}
			else
			{
				GameController._instance.IsChapter3_FindResturantPerfect=false;
			}
			
			// Grade thresholds are checked from highest to lowest. For example, a score of 8 fails
			// >=9 but passes >=7 and gets grade 3, while a score of 4 fails every test and gets 0.
			if(finalscore>=9)
				GameController._instance.Int_Chapter3_Resturant_Found=4;
			else if(finalscore>=7)
				GameController._instance.Int_Chapter3_Resturant_Found=3;
			else if(finalscore>=6)
				GameController._instance.Int_Chapter3_Resturant_Found=2;
			else if(finalscore>=5)
				GameController._instance.Int_Chapter3_Resturant_Found=1;
			else
				GameController._instance.Int_Chapter3_Resturant_Found=0;
		}
		else
		{
			// With a perfect run already on record, the top grade is kept without looking at the
			// current score.
			GameController._instance.IsChapter3_FindResturantPerfect=true;
			GameController._instance.Int_Chapter3_Resturant_Found=4;
		}
	}

	public void OnGamePause()
	{
		// While control is blocked, neither pausing nor resuming does anything.
		if(!IsOptionUICanControl)
			return;

		GameController._instance.IsGamePaused=true;
		// Refreshes the slider values before the option panel becomes visible.
		OptionUI.GetComponent<OptionController>().UpdateSlider();
		OptionUI.SetActive(true);
		// Freezes text typing and input only when a say dialog is on screen; OnGameStart undoes
		// both under the same check.
		if(saydialog.activeSelf)
		{
			saydialog.GetComponent<Writer>().Paused=true;
			saydialog.GetComponent<DialogInput>().enabled=false;
		}
		
		// Records the menu dialog's visibility before hiding it, so OnGameStart can restore it. If
		// OnGameStart runs without a prior pause, the menu is hidden, since this field starts
		// false.
		MenudialogState=menudialog.activeSelf;
		menudialog.SetActive(false);
	}

	/// <summary>
	/// Written only by OnGamePause and read only by OnGameStart.
	/// </summary>
	private bool MenudialogState;

	/// <summary>
	/// Hides the option panel without changing the pause flag or the dialogs.
	/// </summary>
	void SetOptionUINotActive()
	{
		OptionUI.SetActive(false);
	}

	/// <summary>
	/// Restores the flag that OnGamePause and OnGameStart check.
	/// </summary>
	void SetOptionUICanControl()
	{
		IsOptionUICanControl=true;
	}

	public void OnGameStart()
	{
		if(!IsOptionUICanControl)
			return;

		// Mirrors the pause step in reverse: the writer resumes and dialog input is re-enabled
		// only if the say dialog is showing.
		if(saydialog.activeSelf)
		{
			saydialog.GetComponent<Writer>().Paused=false;
			saydialog.GetComponent<DialogInput>().enabled=true;
		}
		
		GameController._instance.IsGamePaused=false;
		// Puts the menu dialog back to the visibility recorded at pause time.
		menudialog.SetActive(MenudialogState);
		// Turns the Flowchart component back on so its blocks can run after resuming.
		mainflow.enabled=true;
		OptionUI.SetActive(false);
	}

	public void BackToTitle()
	{
		// Clears the pause flag first, because it lives on GameController and would otherwise
		// still block input in the title scene.
		GameController._instance.IsGamePaused=false;
		SceneManager.LoadScene ("Title");
	}

	public void NextLevel()
	{
		SceneManager.LoadScene ("level4");
	}

	/// <summary>
	/// Entry point of the minigame, which resets the score and its display before the waves start.
	/// </summary>
	public void OnPickResturantStart()
	{
		folder.GetComponent<FolderController>().score=0;
		folder.GetComponent<FolderController>().UpdatescoreUI();
		// Forces SaveDataFromGameControl to grade this round rather than reuse an earlier perfect
		// record.
		GameController._instance.IsChapter3_FindResturantPerfectBefore=false;
		StartCoroutine(MainHandler());
	}

	/// <summary>
	/// Runs the waves in sequence; each yielded StartCoroutine waits for that wave to finish before
	/// the next one starts. After the last wave, the Flowchart's GameOver block runs.
	/// </summary>
	IEnumerator MainHandler()
	{
		yield return StartCoroutine(Wave1());
		yield return StartCoroutine(Wave2());
		yield return StartCoroutine(Wave3());
		yield return StartCoroutine(Wave4());
		yield return StartCoroutine(Wave5());
		yield return StartCoroutine(Wave7());
		yield return StartCoroutine(Wave8());
		mainflow.ExecuteBlock("GameOver");
	}

	IEnumerator Wave1()
	{
		// Falling wave with one good store and two bad stores, all moving straight down at the
		// same speed.
		GameObject goodstore1=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);
		GameObject badstore1=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject badstore2=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);

		GameObject[] stores={goodstore1,badstore1,badstore2};

		foreach(GameObject store in stores)
		{
			// Each store is given the folder so its StoreController can reach FolderController.
			store.GetComponent<StoreController>().folder=folder;
		}

		// Negative y velocity makes the stores fall; later falling waves use faster speeds (-5.5,
		// -6, -7).
		float velocity=-5;

		// Spawn slots sit above the view, at y between 7.1 and 7.8, so the stores fall into sight.
		Vector3 top=new Vector3(3.54f,7.1f);
		Vector3 middle=new Vector3(-1.87f,7.5f);
		Vector3 bottom=new Vector3(-6.25f,7.8f);

		Vector3[] poss={top,middle,bottom};

		// The good store takes a random slot and each following store takes the next slot,
		// wrapping around, so every slot is used exactly once. With 3 slots and slot=2, the good
		// store goes to bottom, badstore1 to top and badstore2 to middle.
		int slot=Random.Range(0,poss.Length);

		goodstore1.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore1.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore2.transform.position=poss[slot];

		goodstore1.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore1.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore2.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);

		// Polls every frame until every store is gone, deactivating each one as soon as it counts
		// as out of sight.
		while(true)
		{
			bool IsAllTimeLineObjOutOfSight=true;

			foreach(GameObject store in stores)
			{
				// A store that is already inactive also counts as gone, so a store removed during
				// play does not hold the wave open.
				if(IsPosDownSight(store))
					store.SetActive(false);
				else
					IsAllTimeLineObjOutOfSight=false;
			}

			if(IsAllTimeLineObjOutOfSight)
			{
				break;
			}
			else
			{
				// Yielding here is what lets physics move the stores between checks; without it
				// the loop would hang the frame.
				yield return new WaitForEndOfFrame();
			}
		}
	}

	IEnumerator Wave2()
	{
		// Two-second break between waves.
		yield return new WaitForSeconds(2f);
		GameObject goodstore1=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);
		GameObject badstore1=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject badstore2=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject badstore3=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject badstore4=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject[] stores={goodstore1,badstore1,badstore2,badstore3,badstore4};

		foreach(GameObject store in stores)
		{
			store.GetComponent<StoreController>().folder=folder;
		}

		// Five stores share five slots, so the same wrap-around assignment fills every slot
		// exactly once.
		float velocity=-5.5f;

		Vector3 top=new Vector3(3.19f,7.1f);
		Vector3 middle=new Vector3(-1.11f,7.5f);
		Vector3 bottom=new Vector3(-6.25f,7.8f);
		// The two extra slots start much higher (y 14 and 12.8), so those stores enter the view
		// later than the others.
		Vector3 middlepover=new Vector3(2.25f,14f);
		Vector3 Leftpover=new Vector3(-3.25f,12.8f);

		Vector3[] poss={top,middle,bottom,middlepover,Leftpover};

		// For example, with slot=3 the good store takes middlepover, then the bad stores take
		// Leftpover, top, middle and bottom in turn.
		int slot=Random.Range(0,poss.Length);

		goodstore1.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore1.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore2.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore3.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore4.transform.position=poss[slot];

		goodstore1.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore1.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore2.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore3.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore4.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);

		while(true)
		{
			bool IsAllTimeLineObjOutOfSight=true;

			foreach(GameObject store in stores)
			{
				if(IsPosDownSight(store))
					store.SetActive(false);
				else
					IsAllTimeLineObjOutOfSight=false;
			}

			if(IsAllTimeLineObjOutOfSight)
			{
				break;
			}
			else
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	IEnumerator Wave3()
	{
		yield return new WaitForSeconds(2f);
		GameObject goodstore1=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);
		// Two good stores this time. They always get neighbouring slots, because goodstore2 is
		// placed right after goodstore1.
		GameObject goodstore2=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);

		GameObject badstore1=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject badstore2=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject badstore3=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		// The array order differs from the placement order, but it only drives the folder setup
		// and the out-of-sight check.
		GameObject[] stores={goodstore1,badstore1,badstore2,badstore3,goodstore2};

		foreach(GameObject store in stores)
		{
			store.GetComponent<StoreController>().folder=folder;
		}

		float velocity=-6f;

		Vector3 top=new Vector3(3.19f,7.1f);
		Vector3 middle=new Vector3(0f,7.5f);
		Vector3 bottom=new Vector3(-6.25f,7.8f);
		Vector3 middlepover=new Vector3(2.25f,14f);
		Vector3 Leftpover=new Vector3(-3.25f,12.8f);

		Vector3[] poss={top,middle,bottom,middlepover,Leftpover};

		int slot=Random.Range(0,poss.Length);

		goodstore1.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		goodstore2.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore1.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore2.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore3.transform.position=poss[slot];

		goodstore1.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore1.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore2.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore3.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		goodstore2.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);

		while(true)
		{
			bool IsAllTimeLineObjOutOfSight=true;

			foreach(GameObject store in stores)
			{
				if(IsPosDownSight(store))
					store.SetActive(false);
				else
					IsAllTimeLineObjOutOfSight=false;
			}

			if(IsAllTimeLineObjOutOfSight)
			{
				break;
			}
			else
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	IEnumerator Wave4()
	{
		yield return new WaitForSeconds(2f);
		GameObject goodstore1=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);
		GameObject goodstore2=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);
		GameObject goodstore3=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);

		GameObject badstore1=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject badstore2=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject badstore3=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		// Six stores fill six slots. The three good stores end up in slots 0, 1 and 5 positions
		// after the random start, wrapping around.
		GameObject[] stores={goodstore1,badstore1,goodstore3,badstore2,badstore3,goodstore2};

		foreach(GameObject store in stores)
		{
			store.GetComponent<StoreController>().folder=folder;
		}

		// The fastest falling wave.
		float velocity=-7f;

		Vector3 top=new Vector3(3.10f,7.1f);
		Vector3 middle=new Vector3(0f,7.5f);
		Vector3 bottom=new Vector3(-6.25f,7.8f);
		Vector3 middlepover=new Vector3(2.50f,14f);
		Vector3 Leftpover=new Vector3(-3.25f,12.8f);
		Vector3 LeftMiddlepos=new Vector3(-1.50f,9f);

		// The sixth slot sits between the high and low rows, at y 9.
		Vector3[] poss={top,middle,bottom,middlepover,Leftpover,LeftMiddlepos};

		int slot=Random.Range(0,poss.Length);

		goodstore1.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		goodstore2.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore1.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore2.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		badstore3.transform.position=poss[slot];
		slot=(slot+1)%poss.Length;
		goodstore3.transform.position=poss[slot];

		goodstore1.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore1.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore2.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		badstore3.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		goodstore2.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);
		goodstore3.GetComponent<Rigidbody2D>().velocity=new Vector2(0,velocity);

		while(true)
		{
			bool IsAllTimeLineObjOutOfSight=true;

			foreach(GameObject store in stores)
			{
				if(IsPosDownSight(store))
					store.SetActive(false);
				else
					IsAllTimeLineObjOutOfSight=false;
			}

			if(IsAllTimeLineObjOutOfSight)
			{
				break;
			}
			else
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	/// <summary>
	/// First cap wave: the player confirms the good store, sees it covered along with two bad ones,
	/// and after the shuffle must pick the right cap.
	/// </summary>
	IEnumerator Wave5()
	{
		GameObject goodstore1=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);
		StoreController goodstorecontroller=goodstore1.GetComponent<StoreController>();
		goodstorecontroller.folder=folder;
		// Kept unclickable while it grows from zero scale, and only enabled after the 0.5 s tween
		// has finished.
		goodstorecontroller.IsCanClick=false;
		Vector3 goodstoreoriginscale=goodstore1.transform.localScale;
		goodstore1.transform.localScale=new Vector3(0,0,1);
		// Screen centre in world space, shifted 1 unit up and 1.3 units left. Z is forced to 0
		// because the camera's viewport point carries the camera depth.
		Vector3 goodstorepos=Camera.main.ViewportToWorldPoint(new Vector3(0.5f,0.5f))+Vector3.up+Vector3.left*1.3f;
		goodstorepos.z=0;
		goodstore1.transform.position=goodstorepos;
		iTween.ScaleTo(goodstore1,goodstoreoriginscale,0.5f);
		yield return new WaitForSeconds(0.5f);
		// Arms the store for a click; the loop below polls IsPlayerClicked, which StoreController
		// is expected to set.
		goodstore1.GetComponent<StoreController>().IsCanClick=true;
		goodstore1.GetComponent<StoreController>().IsWaittingPlayerClick=true;
		while(true)
		{
			// Clearing IsPlayerClicked here stops this first click from being counted again in the
			// selection loop later.
			if(goodstorecontroller.IsPlayerClicked)
			{
				goodstorecontroller.IsCanClick=false;
				goodstorecontroller.IsPlayerClicked=false;
				break;
			}
			yield return new WaitForEndOfFrame();
		}

		// Bad stores start 8 units to each side and slide to 4.5 units away over 1 s, ending on
		// either side of the good store.
		GameObject BadStore1=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject BadStore2=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);

		BadStore1.GetComponent<StoreController>().IsCanClick=false;
		BadStore2.GetComponent<StoreController>().IsCanClick=false;

		BadStore1.GetComponent<StoreController>().folder=folder;
		BadStore2.GetComponent<StoreController>().folder=folder;

		Vector3 goodstoreaftrepos=goodstore1.transform.position;
		float disbanceOffset=4.5f;

		BadStore1.transform.position=goodstoreaftrepos+Vector3.left*8;
		BadStore2.transform.position=goodstoreaftrepos+Vector3.right*8;

		iTween.MoveTo(BadStore1,goodstoreaftrepos+Vector3.left*disbanceOffset,1.0f);
		iTween.MoveTo(BadStore2,goodstoreaftrepos+Vector3.right*disbanceOffset,1.0f);

		//Cup
		yield return new WaitForSeconds(1.5f);
		// Caps start 10 units above their stores. The good store's cap drops first, and its
		// arrival sends OnContainStore to that cap.
		GameObject MagicCap1=GameObject.Instantiate(MagicCap);
		GameObject MagicCap2=GameObject.Instantiate(MagicCap);
		GameObject MagicCap3=GameObject.Instantiate(MagicCap);

		MagicCap1.transform.position=goodstoreaftrepos+Vector3.up*10;
		MagicCap2.transform.position=BadStore1.transform.position+Vector3.up*10;
		MagicCap3.transform.position=BadStore2.transform.position+Vector3.up*10;
		iTween.MoveTo(MagicCap1,iTween.Hash("position",goodstoreaftrepos,"time",1f,"oncomplete","OnContainStore","oncompletetarget",MagicCap1));

		yield return new WaitForSeconds(1.5f);
		
		// The bad stores' caps drop 1.5 s after the first cap.
		iTween.MoveTo(MagicCap2,BadStore1.transform.position,1f);
		iTween.MoveTo(MagicCap3,BadStore2.transform.position,1f);

		yield return new WaitForSeconds(2f);

		// Parenting the stores to their caps makes each store move with its cap during the
		// shuffle.
		goodstore1.transform.SetParent(MagicCap1.transform);
		BadStore1.transform.SetParent(MagicCap2.transform);
		BadStore2.transform.SetParent(MagicCap3.transform);

		// Left-to-right order is left cap, centre cap, right cap, which matches the positions of
		// the bad store, the good store and the other bad store.
		MagicCaps=new GameObject[3];
		MagicCaps[0]=MagicCap2;
		MagicCaps[1]=MagicCap1;
		MagicCaps[2]=MagicCap3;

		// Five swaps at 0.7 s per move, waited on before any store becomes clickable.
		yield return StartCoroutine(CapsMovementHandle(0.7f,5));

		List<GameObject> StoreInCaps=new List<GameObject>{goodstore1,BadStore1,BadStore2};

		foreach(var store in StoreInCaps)
		{
			// All stores become clickable together, whichever cap they are under.
			store.GetComponent<StoreController>().IsWaittingPlayerClick=true;
			store.GetComponent<StoreController>().IsCanClick=true;
		}

		int ObjBeClicked_id=0;
		while(true)
		{
			bool IsOneBeClicked=false;
			// If several stores report a click in the same frame, the first one in list order
			// wins.
			for(int i=0;i<StoreInCaps.Count;i++)
			{
				if(StoreInCaps[i].GetComponent<StoreController>().IsPlayerClicked)
				{
					IsOneBeClicked=true;
					ObjBeClicked_id=i;
					break;
				}
			}

			if(IsOneBeClicked)
				break;

			yield return new WaitForEndOfFrame();
		}

		// The chosen store leaves the list, so the loops after this only touch the unchosen ones.
		GameObject selectedobj=StoreInCaps[ObjBeClicked_id];
		StoreInCaps.RemoveAt(ObjBeClicked_id);
		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().IsCanClick=false;
		}
		// The chosen cap flies 20 units up and is sent KillSelf when the tween ends.
		iTween.MoveBy(selectedobj.transform.parent.gameObject,iTween.Hash("y",20,"time",1.0f,"oncomplete","KillSelf","oncompletetarget",selectedobj.transform.parent.gameObject));

		// Unparenting the store right away keeps it in place instead of carrying it off with its
		// cap.
		selectedobj.transform.parent=null;
		yield return new WaitForSeconds(1.5f);
		// After the cap has cleared, the chosen store goes to the folder, good or bad alike.
		selectedobj.GetComponent<StoreController>().MoveToFolder();

		yield return new WaitForSeconds(0.5f);

		foreach(var store in StoreInCaps)
		{
			// The unchosen caps, with their stores still parented, shrink to zero and are sent
			// KillSelf. Each cap's Animator component is destroyed before its scale tween starts.
			Destroy(store.transform.parent.GetComponent<Animator>());
			iTween.ScaleTo(store.transform.parent.gameObject,iTween.Hash("scale",Vector3.zero,"time",1.0f,"oncomplete","KillSelf","oncompletetarget",store.transform.parent.gameObject));
		}
	}

	IEnumerator Wave6()
	{
		// Variant of the cap wave where all three stores grow in place at once, with no
		// preliminary click.
		yield return new WaitForSeconds(2);

		GameObject goodstore1=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);
		GameObject BadStore1=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject BadStore2=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		List<GameObject> StoreInCaps=new List<GameObject>{goodstore1,BadStore1,BadStore2};
		Vector3 goodstoreoriginscale=goodstore1.transform.localScale;

		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().folder=folder;
			store.GetComponent<StoreController>().IsCanClick=false;
			// Zero scale hides each store until the ScaleTo calls below. Every store grows to the
			// good store's original scale.
			store.transform.localScale=new Vector3(0,0,1);
		}

		// Same centre point as in Wave5; the bad stores sit 4.5 units to each side of it.
		Vector3 startpoint=Camera.main.ViewportToWorldPoint(new Vector3(0.5f,0.5f))+Vector3.up+Vector3.left*1.3f;
		float disbanceOffset=4.5f;
		startpoint.z=0;
		goodstore1.transform.position=startpoint;
		BadStore1.transform.position=startpoint+Vector3.left*disbanceOffset;
		BadStore2.transform.position=startpoint+Vector3.right*disbanceOffset;

		// All three stores grow over 0.5 s, and the caps are spawned 1 s later.
		iTween.ScaleTo(goodstore1,goodstoreoriginscale,0.5f);
		iTween.ScaleTo(BadStore1,goodstoreoriginscale,0.5f);
		iTween.ScaleTo(BadStore2,goodstoreoriginscale,0.5f);

		yield return new WaitForSeconds(1);

		GameObject MagicCap1=GameObject.Instantiate(MagicCap);
		GameObject MagicCap2=GameObject.Instantiate(MagicCap);
		GameObject MagicCap3=GameObject.Instantiate(MagicCap);

		MagicCap1.transform.position=goodstore1.transform.position+Vector3.up*10;
		MagicCap2.transform.position=BadStore1.transform.position+Vector3.up*10;
		MagicCap3.transform.position=BadStore2.transform.position+Vector3.up*10;
		iTween.MoveTo(MagicCap1,iTween.Hash("position",goodstore1.transform.position,"time",1f,"oncomplete","OnContainStore","oncompletetarget",MagicCap1));
		iTween.MoveTo(MagicCap2,BadStore1.transform.position,1f);
		iTween.MoveTo(MagicCap3,BadStore2.transform.position,1f);

		yield return new WaitForSeconds(2f);

		goodstore1.transform.SetParent(MagicCap1.transform);
		BadStore1.transform.SetParent(MagicCap2.transform);
		BadStore2.transform.SetParent(MagicCap3.transform);

		MagicCaps=new GameObject[3];
		MagicCaps[0]=MagicCap2;
		MagicCaps[1]=MagicCap1;
		MagicCaps[2]=MagicCap3;

		// Eight swaps at 0.7 s per move.
		yield return StartCoroutine(CapsMovementHandle(0.7f,8));

		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().IsWaittingPlayerClick=true;
			store.GetComponent<StoreController>().IsCanClick=true;
		}

		int ObjBeClicked_id=0;
		while(true)
		{
			bool IsOneBeClicked=false;
			for(int i=0;i<StoreInCaps.Count;i++)
			{
				if(StoreInCaps[i].GetComponent<StoreController>().IsPlayerClicked)
				{
					IsOneBeClicked=true;
					ObjBeClicked_id=i;
					break;
				}
			}

			if(IsOneBeClicked)
				break;

			yield return new WaitForEndOfFrame();
		}

		GameObject selectedobj=StoreInCaps[ObjBeClicked_id];
		StoreInCaps.RemoveAt(ObjBeClicked_id);

		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().IsCanClick=false;
		}

		iTween.MoveBy(selectedobj.transform.parent.gameObject,iTween.Hash("y",20,"time",1.0f,"oncomplete","KillSelf","oncompletetarget",selectedobj.transform.parent.gameObject));

		selectedobj.transform.parent=null;
		yield return new WaitForSeconds(1.5f);
		selectedobj.GetComponent<StoreController>().MoveToFolder();

		yield return new WaitForSeconds(0.5f);

		foreach(var store in StoreInCaps)
		{
			Destroy(store.transform.parent.GetComponent<Animator>());
			iTween.ScaleTo(store.transform.parent.gameObject,iTween.Hash("scale",Vector3.zero,"time",1.0f,"oncomplete","KillSelf","oncompletetarget",store.transform.parent.gameObject));
		}
	}

	IEnumerator Wave7()
	{
		yield return new WaitForSeconds(2);

		GameObject goodstore1=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);
		GameObject BadStore1=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject BadStore2=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		List<GameObject> StoreInCaps=new List<GameObject>{goodstore1,BadStore1,BadStore2};
		Vector3 goodstoreoriginscale=goodstore1.transform.localScale;

		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().folder=folder;
			store.GetComponent<StoreController>().IsCanClick=false;
			store.transform.localScale=new Vector3(0,0,1);
		}

		Vector3 startpoint=Camera.main.ViewportToWorldPoint(new Vector3(0.5f,0.5f))+Vector3.up+Vector3.left*1.3f;
		float disbanceOffset=4.5f;
		startpoint.z=0;
		goodstore1.transform.position=startpoint;
		BadStore1.transform.position=startpoint+Vector3.left*disbanceOffset;
		BadStore2.transform.position=startpoint+Vector3.right*disbanceOffset;

		iTween.ScaleTo(goodstore1,goodstoreoriginscale,0.5f);
		iTween.ScaleTo(BadStore1,goodstoreoriginscale,0.5f);
		iTween.ScaleTo(BadStore2,goodstoreoriginscale,0.5f);

		yield return new WaitForSeconds(1);

		GameObject MagicCap1=GameObject.Instantiate(MagicCap);
		GameObject MagicCap2=GameObject.Instantiate(MagicCap);
		GameObject MagicCap3=GameObject.Instantiate(MagicCap);

		MagicCap1.transform.position=goodstore1.transform.position+Vector3.up*10;
		MagicCap2.transform.position=BadStore1.transform.position+Vector3.up*10;
		MagicCap3.transform.position=BadStore2.transform.position+Vector3.up*10;
		iTween.MoveTo(MagicCap1,iTween.Hash("position",goodstore1.transform.position,"time",1f,"oncomplete","OnContainStore","oncompletetarget",MagicCap1));
		iTween.MoveTo(MagicCap2,BadStore1.transform.position,1f);
		iTween.MoveTo(MagicCap3,BadStore2.transform.position,1f);

		yield return new WaitForSeconds(2f);

		goodstore1.transform.SetParent(MagicCap1.transform);
		BadStore1.transform.SetParent(MagicCap2.transform);
		BadStore2.transform.SetParent(MagicCap3.transform);

		MagicCaps=new GameObject[3];
		MagicCaps[0]=MagicCap2;
		MagicCaps[1]=MagicCap1;
		MagicCaps[2]=MagicCap3;

		// Started without waiting, so the popup appears 4 s into the shuffle that begins on the
		// next line.
		StartCoroutine(PopUpObj(XunLeiPopUp,4f));

		// Ten faster swaps, at 0.5 s per move.
		yield return StartCoroutine(CapsMovementHandle(0.5f,10));

		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().IsWaittingPlayerClick=true;
			store.GetComponent<StoreController>().IsCanClick=true;
		}

		int ObjBeClicked_id=0;
		while(true)
		{
			bool IsOneBeClicked=false;
			for(int i=0;i<StoreInCaps.Count;i++)
			{
				if(StoreInCaps[i].GetComponent<StoreController>().IsPlayerClicked)
				{
					IsOneBeClicked=true;
					ObjBeClicked_id=i;
					break;
				}
			}

			if(IsOneBeClicked)
				break;

			yield return new WaitForEndOfFrame();
		}

		GameObject selectedobj=StoreInCaps[ObjBeClicked_id];

		StoreInCaps.RemoveAt(ObjBeClicked_id);

		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().IsCanClick=false;
		}

		iTween.MoveBy(selectedobj.transform.parent.gameObject,iTween.Hash("y",20,"time",1.0f,"oncomplete","KillSelf","oncompletetarget",selectedobj.transform.parent.gameObject));

		selectedobj.transform.parent=null;
		yield return new WaitForSeconds(1.5f);
		selectedobj.GetComponent<StoreController>().MoveToFolder();

		yield return new WaitForSeconds(0.5f);

		foreach(var store in StoreInCaps)
		{
			Destroy(store.transform.parent.GetComponent<Animator>());
			iTween.ScaleTo(store.transform.parent.gameObject,iTween.Hash("scale",Vector3.zero,"time",1.0f,"oncomplete","KillSelf","oncompletetarget",store.transform.parent.gameObject));
		}
	}

	IEnumerator Wave8()
	{
		yield return new WaitForSeconds(2);

		// Four-cap wave with two good stores, in which the player picks twice.
		GameObject goodstore1=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);
		GameObject goodstore2=GameObject.Instantiate(GoodStores[Random.Range(0,GoodStores.Length)]);
		GameObject BadStore1=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		GameObject BadStore2=GameObject.Instantiate(BadStores[Random.Range(0,BadStores.Length)]);
		List<GameObject> StoreInCaps=new List<GameObject>{goodstore1,goodstore2,BadStore1,BadStore2};
		Vector3 goodstoreoriginscale=goodstore1.transform.localScale;

		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().folder=folder;
			store.GetComponent<StoreController>().IsCanClick=false;
			store.transform.localScale=new Vector3(0,0,1);
		}

		Vector3 startpoint=Camera.main.ViewportToWorldPoint(new Vector3(0.5f,0.5f))+Vector3.up+Vector3.left*1.3f;
		float disbanceOffset=3.5f;
		startpoint.z=0;
		// Stores are spaced 3.5 units apart around the start point. The good stores sit at ±1.75
		// and the bad stores at ±5.25, giving left to right: BadStore1, goodstore1, goodstore2,
		// BadStore2.
		goodstore1.transform.position=startpoint+Vector3.left*disbanceOffset*0.5f;
		goodstore2.transform.position=startpoint+Vector3.right*disbanceOffset*0.5f;
		BadStore1.transform.position=startpoint+Vector3.left*disbanceOffset*1.5f;
		BadStore2.transform.position=startpoint+Vector3.right*disbanceOffset*1.5f;

		iTween.ScaleTo(goodstore1,goodstoreoriginscale,0.5f);
		iTween.ScaleTo(goodstore2,goodstoreoriginscale,0.5f);
		iTween.ScaleTo(BadStore1,goodstoreoriginscale,0.5f);
		iTween.ScaleTo(BadStore2,goodstoreoriginscale,0.5f);

		yield return new WaitForSeconds(1);

		GameObject MagicCap1=GameObject.Instantiate(MagicCap);
		GameObject MagicCap2=GameObject.Instantiate(MagicCap);
		GameObject MagicCap3=GameObject.Instantiate(MagicCap);
		GameObject MagicCap4=GameObject.Instantiate(MagicCap);

		// Caps are matched to the same left-to-right order, and only the two good stores' caps
		// send OnContainStore.
		MagicCap1.transform.position=BadStore1.transform.position+Vector3.up*10;
		MagicCap2.transform.position=goodstore1.transform.position+Vector3.up*10;
		MagicCap3.transform.position=goodstore2.transform.position+Vector3.up*10;
		MagicCap4.transform.position=BadStore2.transform.position+Vector3.up*10;
		iTween.MoveTo(MagicCap1,BadStore1.transform.position,1f);
		iTween.MoveTo(MagicCap2,iTween.Hash("position",goodstore1.transform.position,"time",1f,"oncomplete","OnContainStore","oncompletetarget",MagicCap2));
		iTween.MoveTo(MagicCap3,iTween.Hash("position",goodstore2.transform.position,"time",1f,"oncomplete","OnContainStore","oncompletetarget",MagicCap3));
		iTween.MoveTo(MagicCap4,BadStore2.transform.position,1f);

		yield return new WaitForSeconds(2f);

		BadStore1.transform.SetParent(MagicCap1.transform);
		goodstore1.transform.SetParent(MagicCap2.transform);
		goodstore2.transform.SetParent(MagicCap3.transform);
		BadStore2.transform.SetParent(MagicCap4.transform);

		// Index order follows the left-to-right positions set above, which ExChangeProcess relies
		// on.
		MagicCaps=new GameObject[4];
		MagicCaps[0]=MagicCap1;
		MagicCaps[1]=MagicCap2;
		MagicCaps[2]=MagicCap3;
		MagicCaps[3]=MagicCap4;

		// Both popups run alongside the 14-swap shuffle, appearing at 5 s and 7 s.
		StartCoroutine(PopUpObj(KunPopUp,5f));
		StartCoroutine(PopUpObj(XunLeiPopUp,7f));
		yield return StartCoroutine(CapsMovementHandle(0.5f,14));

		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().IsWaittingPlayerClick=true;
			store.GetComponent<StoreController>().IsCanClick=true;
		}

		int ObjBeClicked_id=0;
		while(true)
		{
			bool IsOneBeClicked=false;
			for(int i=0;i<StoreInCaps.Count;i++)
			{
				if(StoreInCaps[i].GetComponent<StoreController>().IsPlayerClicked)
				{
					IsOneBeClicked=true;
					ObjBeClicked_id=i;
					break;
				}
			}

			if(IsOneBeClicked)
				break;

			yield return new WaitForEndOfFrame();
		}

		GameObject selectedobj=StoreInCaps[ObjBeClicked_id];

		StoreInCaps.RemoveAt(ObjBeClicked_id);

		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().IsCanClick=false;
		}

		iTween.MoveBy(selectedobj.transform.parent.gameObject,iTween.Hash("y",20,"time",1.0f,"oncomplete","KillSelf","oncompletetarget",selectedobj.transform.parent.gameObject));

		selectedobj.transform.parent=null;
		// On the first pick the store goes to the folder at once, without the 1.5 s wait used for
		// the final pick.
		selectedobj.GetComponent<StoreController>().MoveToFolder();

		// The three remaining stores become clickable again for a second pick. They still hold the
		// IsWaittingPlayerClick flag set before the first pick.
		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().IsCanClick=true;
		}

		// Indices here refer to the shortened list, so ObjBeClicked_id points into the remaining
		// three stores.
		while(true)
		{
			bool IsOneBeClicked=false;
			for(int i=0;i<StoreInCaps.Count;i++)
			{
				if(StoreInCaps[i].GetComponent<StoreController>().IsPlayerClicked)
				{
					IsOneBeClicked=true;
					ObjBeClicked_id=i;
					break;
				}
			}

			if(IsOneBeClicked)
				break;

			yield return new WaitForEndOfFrame();
		}

		selectedobj=StoreInCaps[ObjBeClicked_id];

		StoreInCaps.RemoveAt(ObjBeClicked_id);

		foreach(var store in StoreInCaps)
		{
			store.GetComponent<StoreController>().IsCanClick=false;
		}

		iTween.MoveBy(selectedobj.transform.parent.gameObject,iTween.Hash("y",20,"time",1.0f,"oncomplete","KillSelf","oncompletetarget",selectedobj.transform.parent.gameObject));

		selectedobj.transform.parent=null;
		yield return new WaitForSeconds(1.5f);
		selectedobj.GetComponent<StoreController>().MoveToFolder();

		yield return new WaitForSeconds(0.5f);

		foreach(var store in StoreInCaps)
		{
			Destroy(store.transform.parent.GetComponent<Animator>());
			iTween.ScaleTo(store.transform.parent.gameObject,iTween.Hash("scale",Vector3.zero,"time",1.0f,"oncomplete","KillSelf","oncompletetarget",store.transform.parent.gameObject));
		}

		// Extra pause before MainHandler runs GameOver.
		yield return new WaitForSeconds(2);
	}

	/// <summary>
	/// Waits for the delay, then plays a sound effect and spawns the given prefab at the prefab's
	/// own position.
	/// </summary>
	IEnumerator PopUpObj(GameObject obj,float delay)
	{
		yield return new WaitForSeconds(delay);
		MySEController._instance.PlaySE(MySEController.AudioKey.Level3_Xunlei,false);
		GameObject.Instantiate(obj);
	}

	/// <summary>
	/// Performs changetime random swaps on whatever MagicCaps holds at the moment it is called.
	/// </summary>
	IEnumerator CapsMovementHandle(float movetime,int changetime)
	{
		int caplength=MagicCaps.Length;

		for(int i=0;i<changetime;i++)
		{
			// The two picks may be equal; ExChangeProcess then swaps the first index for a
			// neighbour.
			int cap1id=Random.Range(0,caplength);
			int cap2id=Random.Range(0,caplength);
			// Unity runs a yielded IEnumerator as a nested coroutine, so each swap finishes before
			// the next pair is drawn.
			yield return ExChangeProcess(cap1id,cap2id,movetime);
		}
	}

	/// <summary>
	/// Moves two caps into each other's slots and then swaps their MagicCaps entries, so index
	/// order keeps matching position order.
	/// </summary>
	IEnumerator ExChangeProcess(int cap1id,int cap2id,float movetime)
	{
		// Equal ids are replaced by the next index, wrapping around. With 3 caps and both ids 2,
		// cap1id becomes 0 and the pair is far apart.
		if(cap1id==cap2id)
		{
			cap1id=(cap2id+1)%MagicCaps.Length;
		}

		// Neighbouring caps can trade places directly, taking one movetime.
		if(Mathf.Abs(cap1id - cap2id)==1)
		{
			Exchange(cap1id,cap2id,movetime);

			yield return new WaitForSeconds(movetime);
		}
		else
		{
			//need up in the way
			int length=Mathf.Abs(cap2id - cap1id)-1;
			// The caps strictly between the two ids are lifted out of the way. For ids 0 and 3,
			// idbetween is [1, 2].
			int[] idbetween=new int[length];

			for(int i=0;i<idbetween.Length;i++)
			{
				// The indices between are built upward from the smaller id, whichever id came
				// first.
				idbetween[i]=Mathf.Min(cap1id,cap2id) +i+1;
			}

			for(int i=0;i<idbetween.Length;i++)
			{
				// The in-between caps rise one after another, each taking one movetime. A swap
				// across k caps therefore takes (2k + 1) × movetime in total.
				GoUp(idbetween[i],movetime);

				yield return new WaitForSeconds(movetime);
			}

			// The far pair trades places while the caps between them are raised.
			Exchange(cap1id,cap2id,movetime);

			yield return new WaitForSeconds(movetime);

			// The raised caps come back down in the same order they went up.
			for(int i=0;i<idbetween.Length;i++)
			{
				GoDown(idbetween[i],movetime);

				yield return new WaitForSeconds(movetime);
			}
		}

		//End exchange
		GameObject tempcap=MagicCaps[cap2id];
		// The array entries are swapped only after the animation, so each index again names the
		// cap standing in that slot.
		MagicCaps[cap2id]=MagicCaps[cap1id];
		MagicCaps[cap1id]=tempcap;
	}

	void Exchange(int cap1id,int cap2id,float movetime)
	{
		GameObject cap1=MagicCaps[cap1id];
		GameObject cap2=MagicCaps[cap2id];

		// Each cap tweens toward where the other stands when this is called, so over movetime
		// seconds the two trade places.
		iTween.MoveTo(cap1,cap2.transform.position,movetime);
		iTween.MoveTo(cap2,cap1.transform.position,movetime);
	}

	void GoUp(int capid,float movetime)
	{
		// Sends the cap to local y 4; GoDown returns it to local y 1.
		iTween.MoveTo(MagicCaps[capid],iTween.Hash("islocal",true,"y",4,"time",movetime));
	}

	void GoDown(int capid,float movetime)
	{
		iTween.MoveTo(MagicCaps[capid],iTween.Hash("islocal",true,"y",1,"time",movetime));
	}

	/// <summary>
	/// Public entry point that starts the cap-opening coroutine for a MagicCaps index.
	/// </summary>
	public void OpenCap(int capid)
	{
		StartCoroutine(OpenCapHandle(capid));
	}

	IEnumerator OpenCapHandle(int capid)
	{
		GameObject cap=MagicCaps[capid];
		GameObject StoreInCapObj=null;

		// Finds the store parented under this cap, if one is there.
		if(cap.GetComponentInChildren<StoreController>()!=null)
		{
			StoreInCapObj=cap.GetComponentInChildren<StoreController>().gameObject;
			// Detaching the store keeps it in place while its cap rises.
			StoreInCapObj.transform.parent=null;
		}

		// Lifts the cap with the same raise used during the shuffle, over one second.
		GoUp(capid,1f);

		yield return new WaitForSeconds(1f);

		// Once the cap has risen, the revealed store moves to the folder.
		StoreInCapObj.GetComponent<StoreController>().MoveToFolder();

	}

	bool IsPosDownSight(GameObject obj)
	{
		// Counts an object as gone when it has dropped below world y -8 or has been deactivated.
		if(obj.transform.position.y<-8 || !obj.activeSelf)
			return true;

		return false;
	}

	public void LocalazationHandle()
	{
		// Copies the current language from LanguageManager into the Flowchart so its blocks can
		// branch on it.
		mainflow.SetStringVariable("Language",LanguageManager.Instance.language);
	}
}
