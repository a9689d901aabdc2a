/*
 * Runs the title screen as a state machine on titlestate. From Title, the Option, Cast, Album and
 * Game Start buttons each open their panel, and BackToTitle closes everything. From level select,
 * the Story events check saved endings in GameController. Each one then shows a hint, starts the
 * chapter's first scene, or opens a scene picker limited by the chapter's max level. Starting a
 * scene enters Wait, stores the scene name, and runs the Fungus flowchart block StoryStart.
 */
using Fungus;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleController : MonoBehaviour {

    public enum TitleState {
        Title = 0,
        LevelSelect = 1,
        Album = 2,
        Option = 3,
        Cast = 4,
        Wait = 5,
        SceneSelect = 6
    }

    private int languageid;

    /// <summary>
    /// Every handler checks this first, so input outside the expected screen is ignored. Nothing
    /// but BackToTitle leaves Wait or SceneSelect.
    /// </summary>
    public TitleState titlestate;

    public GameObject UI_Option;
    public GameObject UI_LevelSelect;
    public GameObject UI_Cast;
    public GameObject UI_Album;

    public GameObject Chapter1_Ending1_UI_On;
    public GameObject Chapter1_Ending1_UI_Off;

    public GameObject Chapter1_Ending2_UI_On;
    public GameObject Chapter1_Ending2_UI_Off;

    public GameObject Chapter1_Ending3_UI_On;
    public GameObject Chapter1_Ending3_UI_Off;

    public GameObject Chapter1_AllCollect_On;
    public GameObject Chapter1_AllCollect_Off;

    public GameObject Chapter2_Ending1_UI_On;
    public GameObject Chapter2_Ending1_UI_Off;

    public GameObject Chapter2_Ending2_UI_On;
    public GameObject Chapter2_Ending2_UI_Off;

    public GameObject Chapter2_Ending3_UI_On;
    public GameObject Chapter2_Ending3_UI_Off;

    public GameObject Chapter2_AllCollect_On;
    public GameObject Chapter2_AllCollect_Off;

    public GameObject Chapter3_Ending1_UI_On;
    public GameObject Chapter3_Ending1_UI_Off;

    public GameObject Chapter3_Ending2_UI_On;
    public GameObject Chapter3_Ending2_UI_Off;

    public GameObject Chapter3_AllCollect_On;
    public GameObject Chapter3_AllCollect_Off;

    public GameObject Chapter2_SceneSelectObj;
    public GameObject Chapter2_SceneButtonContainer;
    Button[] Chapter2_SceneButtons;
    public GameObject Chapter3_SceneSelectObj;
    public GameObject Chapter3_SceneButtonContainer;
    Button[] Chapter3_SceneButtons;

    public GameObject PleasePlayStoryFirst;

    int language_id;

    /// <summary>
    /// Fully transparent white, the starting colour for every element UIFadeIn fades.
    /// </summary>
    Color mcolorclear = new Color(1f, 1f, 1f, 0f);

    /// <summary>
    /// Written by MySceneStart and read by LoadScene.
    /// </summary>
    private string scenename = "";

    Flowchart flowchart;

    void Start() {
        // The Flowchart must sit on this same GameObject because MySceneStart and the language
        // handlers call it.
        flowchart = GetComponent<Flowchart>();
        MyEventManager.StartListening("Story1", Story1Start);
        MyEventManager.StartListening("Story2", Story2Start);
        MyEventManager.StartListening("Story3", Story3Start);
        LanguageManager.Instance.ChangeLanguage(GameController._instance.language);
        // Marks chapter 1 album entry 0 as unlocked every time the title loads.
        GameController._instance.UnLockAlbum(1, 0);
        ChapterEndingUI_Init();
        Chpater2SceneButtonInit();
        Chpater3SceneButtonInit();
        MyEventManager.StartListening("LanguageChanged", OnLanguageChanged);
        // Starts the Fungus music source only if it is silent, so returning to the title does not
        // restart a track that is already playing.
        if (!Fungus.FungusManager.Instance.MusicManager.GetComponent<AudioSource>().isPlaying) {
            Fungus.FungusManager.Instance.MusicManager.GetComponent<AudioSource>().Play();
        }
    }

    private void Chpater2SceneButtonInit() {
        Chapter2_SceneButtons = Chapter2_SceneButtonContainer.GetComponentsInChildren<Button>();
    }

    private void Chpater3SceneButtonInit() {
        Chapter3_SceneButtons = Chapter3_SceneButtonContainer.GetComponentsInChildren<Button>();
    }

    /// <summary>
    /// Each ending shows its On or Off object according to the matching Chapter*_Ending flag. The
    /// all-collected badge follows only those same flags.
    /// </summary>
    private void ChapterEndingUI_Init() {
        if (GameController._instance.Chapter1_Ending[0]) {
            Chapter1_Ending1_UI_On.SetActive(true);
            Chapter1_Ending1_UI_Off.SetActive(false);
        } else {
            Chapter1_Ending1_UI_On.SetActive(false);
            Chapter1_Ending1_UI_Off.SetActive(true);
        }
        if (GameController._instance.Chapter1_Ending[1]) {
            Chapter1_Ending2_UI_On.SetActive(true);
            Chapter1_Ending2_UI_Off.SetActive(false);
        } else {
            Chapter1_Ending2_UI_On.SetActive(false);
            Chapter1_Ending2_UI_Off.SetActive(true);
        }
        if (GameController._instance.Chapter1_Ending[2]) {
            Chapter1_Ending3_UI_On.SetActive(true);
            Chapter1_Ending3_UI_Off.SetActive(false);
        } else {
            Chapter1_Ending3_UI_On.SetActive(false);
            Chapter1_Ending3_UI_Off.SetActive(true);
        }
        if (GameController._instance.Chapter1_Ending[0] && GameController._instance.Chapter1_Ending[1] && GameController._instance.Chapter1_Ending[2]) {
            Chapter1_AllCollect_On.SetActive(true);
            Chapter1_AllCollect_Off.SetActive(false);
        } else {
            Chapter1_AllCollect_On.SetActive(false);
            Chapter1_AllCollect_Off.SetActive(true);
        }
        if (GameController._instance.Chapter2_Ending[0]) {
            Chapter2_Ending1_UI_On.SetActive(true);
            Chapter2_Ending1_UI_Off.SetActive(false);
        } else {
            Chapter2_Ending1_UI_On.SetActive(false);
            Chapter2_Ending1_UI_Off.SetActive(true);
        }
        if (GameController._instance.Chapter2_Ending[1]) {
            Chapter2_Ending2_UI_On.SetActive(true);
            Chapter2_Ending2_UI_Off.SetActive(false);
        } else {
            Chapter2_Ending2_UI_On.SetActive(false);
            Chapter2_Ending2_UI_Off.SetActive(true);
        }
        if (GameController._instance.Chapter2_Ending[2]) {
            Chapter2_Ending3_UI_On.SetActive(true);
            Chapter2_Ending3_UI_Off.SetActive(false);
        } else {
            Chapter2_Ending3_UI_On.SetActive(false);
            Chapter2_Ending3_UI_Off.SetActive(true);
        }
        if (GameController._instance.Chapter2_Ending[0] && GameController._instance.Chapter2_Ending[1] && GameController._instance.Chapter2_Ending[2]) {
            Chapter2_AllCollect_On.SetActive(true);
            Chapter2_AllCollect_Off.SetActive(false);
        } else {
            Chapter2_AllCollect_On.SetActive(false);
            Chapter2_AllCollect_Off.SetActive(true);
        }
        if (GameController._instance.Chapter3_Ending[0]) {
            Chapter3_Ending1_UI_On.SetActive(true);
            Chapter3_Ending1_UI_Off.SetActive(false);
        } else {
            Chapter3_Ending1_UI_On.SetActive(false);
            Chapter3_Ending1_UI_Off.SetActive(true);
        }
        if (GameController._instance.Chapter3_Ending[1]) {
            Chapter3_Ending2_UI_On.SetActive(true);
            Chapter3_Ending2_UI_Off.SetActive(false);
        } else {
            Chapter3_Ending2_UI_On.SetActive(false);
            Chapter3_Ending2_UI_Off.SetActive(true);
        }
        // Chapter 3's all-collected badge checks only endings 0 and 1, while chapters 1 and 2
        // check 0 to 2.
        if (GameController._instance.Chapter3_Ending[0] && GameController._instance.Chapter3_Ending[1]) {
            Chapter3_AllCollect_On.SetActive(true);
            Chapter3_AllCollect_Off.SetActive(false);
        } else {
            Chapter3_AllCollect_On.SetActive(false);
            Chapter3_AllCollect_Off.SetActive(true);
        }
    }

    private void Story1Start() {
        if (titlestate != TitleState.LevelSelect) {
            return;
        }
        MySceneStart("Level1");
    }

    private void Story2Start() {
        if (titlestate != TitleState.LevelSelect) {
            return;
        }
        // Chapter 2 counts as unlocked when chapter 1 ending index 1 or 2 is set, and ending 0
        // alone is not enough. Holding C skips the check.
        if (!Input.GetKey(KeyCode.C) && GameController._instance.Chapter1_Ending[1] == false && GameController._instance.Chapter1_Ending[2] == false) {
            GameObject textobj = Instantiate(PleasePlayStoryFirst);
            textobj.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("Title.PlayStory1First");
            textobj.transform.SetParent(UI_LevelSelect.transform, false);
        } else if (GameController._instance.Chapter2_MaxLevel == 0) { 
            MySceneStart("Level2-1");
        } else {
            Chapter2SceneSelectorInit();
            titlestate = TitleState.SceneSelect;
            Chapter2_SceneSelectObj.SetActive(true);
        }
    }

    /// <summary>
    /// count always equals i + 1, so the first Chapter2_MaxLevel buttons in child order are shown
    /// and the rest are hidden. Example: MaxLevel 2 with four buttons shows buttons 0 and 1.
    /// </summary>
    private void Chapter2SceneSelectorInit() {
        //动态调整Chapter2的可选场景（背景图）
        //根据chapter2_maxlevel数字开启对应Button
        int count = 0;
        for (int i = 0; i < Chapter2_SceneButtons.Length; i++) {
            count++;
            if(count <= GameController._instance.Chapter2_MaxLevel) {
                Chapter2_SceneButtons[i].gameObject.SetActive(true);
            } else {
                Chapter2_SceneButtons[i].gameObject.SetActive(false);
            }
        }
    }

    private void Story3Start() {
        if (titlestate != TitleState.LevelSelect) {
            return;
        }
        // Runs before the unlock check, so the data is initialized even when the hint is shown
        // instead.
        GameController._instance.InitLevel3Data();
        bool checkStory2Clear = false;
        // Chapter 3 unlocks if any chapter 2 ending is set, or while C is held.
        foreach (bool b in GameController._instance.Chapter2_Ending) {
            if (b) {
                checkStory2Clear = true;
            }
        }
        if (!Input.GetKey(KeyCode.C) && checkStory2Clear == false) {
            GameObject textobj = Instantiate(PleasePlayStoryFirst);
            textobj.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("Title.PlayStory2First");
            textobj.transform.SetParent(UI_LevelSelect.transform, false);
        } else if (GameController._instance.Chapter3_MaxLevel == 0) {
            MySceneStart("Level3-1");
        } else {
            Chapter3SceneSelectorInit();
            titlestate = TitleState.SceneSelect;
            Chapter3_SceneSelectObj.SetActive(true);
        }
    }

    /// <summary>
    /// Same rule as the chapter 2 picker: button i is shown when i + 1 is at most
    /// Chapter3_MaxLevel.
    /// </summary>
    private void Chapter3SceneSelectorInit() {
        //动态调整Chapter3的可选场景（背景图）
        //根据chapter3_maxlevel数字开启对应Button
        int count = 0;
        for (int i = 0; i < Chapter3_SceneButtons.Length; i++) {
            count++;
            if (count <= GameController._instance.Chapter3_MaxLevel) {
                Chapter3_SceneButtons[i].gameObject.SetActive(true);
            } else {
                Chapter3_SceneButtons[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Loads the scene named by the most recent MySceneStart call.
    /// </summary>
    public void LoadScene() {
        SceneManager.LoadScene(scenename);
    }

    /// <summary>
    /// Pairs an element with the colour it had before fading so UIFadeIn can tween it back.
    /// </summary>
    public class MyColorType {
        public GameObject obj;
        public Color color;

        public MyColorType(GameObject o, Color c) {
            obj = o;
            color = c;
        }
    }

    /// <summary>
    /// Records the colour of every Text or Image under target, taking Text when both exist. It then
    /// makes them all transparent, activates target, and tweens each back to its recorded colour
    /// over 0.3 s.
    /// </summary>
    private void UIFadeIn(GameObject target) {
        List<MyColorType> colortype = new List<MyColorType>();
        foreach (Transform item in target.GetComponentsInChildren<Transform>()) {
            Color itemColor = Color.white;
            bool hasColor = false;
            if (item.GetComponent<Text>()) {
                itemColor = item.GetComponent<Text>().color;
                hasColor = true;
            } else if (item.GetComponent<Image>()) {
                itemColor = item.GetComponent<Image>().color;
                hasColor = true;
            }

            if (hasColor) {
                colortype.Add(new MyColorType(item.gameObject, itemColor));
            }
        }

        foreach (MyColorType item in colortype) {
            // Colours are recorded before this clear, so the tween targets are the original
            // colours rather than transparent ones.
            iTween.ColorUpdate(item.obj, mcolorclear, 0f);
        }
        // Activated only after the clear, so the panel starts hidden and then fades in.
        target.SetActive(true);

        foreach (MyColorType item in colortype) {
            iTween.ColorTo(item.obj, item.color, 0.3f);
        }
    }

    public void OptionButton() {
        if (titlestate != TitleState.Title)
            return;
        titlestate = TitleState.Option;
        // Unlike Cast, Album and level select, the option panel appears at once without a fade.
        UI_Option.SetActive(true);
    }

    public void CastButton() {
        if (titlestate != TitleState.Title)
            return;
        titlestate = TitleState.Cast;
        UIFadeIn(UI_Cast);
    }

    public void AlbumButton() {
        if (titlestate != TitleState.Title)
            return;
        titlestate = TitleState.Album;
        UIFadeIn(UI_Album);
    }

    public void GameStartButton() {
        if (titlestate != TitleState.Title)
            return;
        titlestate = TitleState.LevelSelect;
        UIFadeIn(UI_LevelSelect);
    }

    public void ExitGameButton() {
        Application.Quit();
    }

    /// <summary>
    /// Hides every panel, including both scene pickers, so it also leaves SceneSelect.
    /// </summary>
    public void BackToTitle() {
        titlestate = TitleState.Title;
        UI_Album.SetActive(false);
        UI_Option.SetActive(false);
        UI_LevelSelect.SetActive(false);
        UI_Cast.SetActive(false);
        Chapter2_SceneSelectObj.SetActive(false);
        Chapter3_SceneSelectObj.SetActive(false);
    }

    public void SelectSceneHanlder(GameObject obj) {
        if (titlestate != TitleState.SceneSelect)
            return;
        
        // The clicked button's GameObject name is used as the scene name, so each picker button
        // must be named after its scene.
        MySceneStart(obj.name);
    }

    private void MySceneStart(string newSceneName) {
        // Wait makes every state-checking handler ignore input from now on.
        titlestate = TitleState.Wait;
        scenename = newSceneName;
        flowchart.ExecuteBlock("StoryStart");
    }

    public void LocalazationHandle() {
        // Copies the current language code into the flowchart's Language string variable.
        flowchart.SetStringVariable("Language", LanguageManager.Instance.language);
    }

    private void OnLanguageChanged() {
        // The variable is set first so the UpdateLanguage block reads the new code.
        LocalazationHandle();
        flowchart.ExecuteBlock("UpdateLanguage");
    }
}
