/*
 * Drives a three-chapter image gallery. Each time it is enabled, it finds the CgButtonTrigger
 * thumbnails under each chapter container once, then gives every thumbnail either its chapter
 * sprite or LockSprite according to GameController's album flags. A clickable thumbnail calls
 * CgBeClicked, which shows the full-size Image through a coroutine until ImageIsClicked closes it.
 * While it is open, SaveCgToDisk can write it out as a PNG. IsDisplayingimage, IsMouseClicked and
 * ActiveCGname carry the state between these calls, and ButtonPressed switches the visible chapter
 * tab.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CgController : MonoBehaviour {

    public GameObject Image;
    /// <summary>
    /// Becomes true half a second after a CG opens and stays true until half a second after it
    /// closes. It blocks new CGs, allows saving, and stops Update from clearing IsMouseClicked.
    /// </summary>
    bool IsDisplayingimage;
    /// <summary>
    /// Set by ImageIsClicked. Update resets it every frame while IsDisplayingimage is false, so
    /// only clicks made while a CG is fully open survive.
    /// </summary>
    bool IsMouseClicked;
    /// <summary>
    /// Name of the thumbnail object that opened the current CG, used as the saved PNG's file name.
    /// </summary>
    string ActiveCGname = "CG";

    public GameObject Obj_Chapter1;
    public Sprite[] Cg_sprites_chapter1;
    public GameObject CgObjContainer_chapter1;
    GameObject[] CgObjs_chapter1;

    public GameObject Obj_Chapter2;
    public Sprite[] Cg_sprites_chapter2;
    public GameObject CgObjContainer_chapter2;
    GameObject[] CgObjs_chapter2;

    public GameObject Obj_Chapter3;
    public Sprite[] Cg_sprites_chapter3;
    public GameObject CgObjContainer_chapter3;
    GameObject[] CgObjs_chapter3;

    public Sprite LockSprite;

    public GameObject SaveDoneText;

    public GameObject Button_Chapter1;
    public GameObject Button_Chapter2;
    public GameObject Button_Chapter3;

    public Sprite ButtonSprite_Chapter1_Active;
    public Sprite ButtonSprite_Chapter1_InActive;

    public Sprite ButtonSprite_Chapter2_Active;
    public Sprite ButtonSprite_Chapter2_InActive;

    public Sprite ButtonSprite_Chapter3_Active;
    public Sprite ButtonSprite_Chapter3_InActive;

    bool Inited;
    /// <summary>
    /// Starts at 1 to match the panels Init shows, so an early ButtonPressed(1) does nothing.
    /// </summary>
    int selectedChapter = 1;

    Color ButtonColor_selected = new Color(1f, 1f, 1f, 1f);
    Color ButtonColor_unselected = new Color(0.5f, 0.5f, 0.5f, 1f);

    /// <summary>
    /// The Inited guard makes the body run once per component. Index i in each CgObjs array pairs
    /// with index i of the album flags and sprite arrays in UpdateAlbumState.
    /// </summary>
    private void Init() {
        if (Inited)
            return;
        Inited = true;
        var tmpCgObjs1 = CgObjContainer_chapter1.GetComponentsInChildren<CgButtonTrigger>();
        CgObjs_chapter1 = new GameObject[tmpCgObjs1.Length];
        for (int i = 0; i < CgObjs_chapter1.Length; i++) {
            CgObjs_chapter1[i] = tmpCgObjs1[i].gameObject;
        }
        var tmpCgObjs2 = CgObjContainer_chapter2.GetComponentsInChildren<CgButtonTrigger>();
        CgObjs_chapter2 = new GameObject[tmpCgObjs2.Length];
        for (int i = 0; i < CgObjs_chapter2.Length; i++) {
            CgObjs_chapter2[i] = tmpCgObjs2[i].gameObject;
        }
        var tmpCgObjs3 = CgObjContainer_chapter3.GetComponentsInChildren<CgButtonTrigger>();
        CgObjs_chapter3 = new GameObject[tmpCgObjs3.Length];
        for (int i = 0; i < CgObjs_chapter3.Length; i++) {
            CgObjs_chapter3[i] = tmpCgObjs3[i].gameObject;
        }
        MyChangeButtonState(Button_Chapter1, true);
        MyChangeButtonState(Button_Chapter2, false);
        MyChangeButtonState(Button_Chapter3, false);
        Obj_Chapter1.SetActive(true);
        Obj_Chapter2.SetActive(false);
        Obj_Chapter3.SetActive(false);
    }

    /// <summary>
    /// Init must run first because UpdateAlbumState reads the CgObjs arrays. Refreshing on every
    /// enable shows CGs unlocked since the last visit.
    /// </summary>
    private void OnEnable() {
        Init();
        UpdateAlbumState();
    }

    /// <summary>
    /// Example: with Chapter1_AlbumState {true, false}, thumbnail 0 gets Cg_sprites_chapter1[0] and
    /// accepts clicks, while thumbnail 1 gets LockSprite and ignores them.
    /// </summary>
    private void UpdateAlbumState() {
        bool[] chapter1 = GameController._instance.Chapter1_AlbumState;
        bool[] chapter2 = GameController._instance.Chapter2_AlbumState;
        bool[] chapter3 = GameController._instance.Chapter3_AlbumState;
        for (int i = 0; i < chapter1.Length; i++) {
            if (chapter1[i]) {
                CgObjs_chapter1[i].GetComponent<CgButtonTrigger>().SetSprite(Cg_sprites_chapter1[i]);
                CgObjs_chapter1[i].GetComponent<CgButtonTrigger>().IsCanBeClick = true;
            } else {
                CgObjs_chapter1[i].GetComponent<CgButtonTrigger>().SetSprite(LockSprite);
                CgObjs_chapter1[i].GetComponent<CgButtonTrigger>().IsCanBeClick = false;
            }
        }
        for (int i = 0; i < chapter2.Length; i++) {
            if (chapter2[i]) {
                CgObjs_chapter2[i].GetComponent<CgButtonTrigger>().SetSprite(Cg_sprites_chapter2[i]);
                CgObjs_chapter2[i].GetComponent<CgButtonTrigger>().IsCanBeClick = true;
            } else {
                CgObjs_chapter2[i].GetComponent<CgButtonTrigger>().SetSprite(LockSprite);
                CgObjs_chapter2[i].GetComponent<CgButtonTrigger>().IsCanBeClick = false;
            }
        }
        for (int i = 0; i < chapter3.Length; i++) {
            if (chapter3[i]) {
                CgObjs_chapter3[i].GetComponent<CgButtonTrigger>().SetSprite(Cg_sprites_chapter3[i]);
                CgObjs_chapter3[i].GetComponent<CgButtonTrigger>().IsCanBeClick = true;
            } else {
                CgObjs_chapter3[i].GetComponent<CgButtonTrigger>().SetSprite(LockSprite);
                CgObjs_chapter3[i].GetComponent<CgButtonTrigger>().IsCanBeClick = false;
            }
        }
    }

    /// <summary>
    /// Ignored while IsDisplayingimage is true. The name is stored before the coroutine starts so
    /// that SaveCgToDisk can use it.
    /// </summary>
    public void CgBeClicked(Sprite cgbeclicked, string cgname = "CG") {
        if (IsDisplayingimage)
            return;
        ActiveCGname = cgname;
        StartCoroutine(WaitForClicked(cgbeclicked));
    }

    IEnumerator WaitForClicked(Sprite cgbeclicked) {
        Image.GetComponent<Image>().sprite = cgbeclicked;
        Image.SetActive(true);
        // Until IsDisplayingimage turns true, Update clears IsMouseClicked every frame, so a click
        // in this half-second does not close the CG.
        yield return new WaitForSeconds(0.5f);
        IsDisplayingimage = true;
        // Polls once per frame until ImageIsClicked sets the flag.
        while (true) {
            if (IsMouseClicked) {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        Image.SetActive(false);
        // IsDisplayingimage stays true for another 0.5 s after the image hides, which blocks
        // reopening and keeps the click flag until Update clears it.
        Invoke("SetCanDisplayCGAgain", 0.5f);
    }

    private void SetCanDisplayCGAgain() {
        IsDisplayingimage = false;
    }

    private void Update() {
        if (!IsDisplayingimage) {
            IsMouseClicked = false;
        }

    }
    public void ImageIsClicked() {
        IsMouseClicked = true;
    }

    /// <summary>
    /// The folder is the parent of Application.dataPath plus /CG/. Saving only happens while
    /// IsDisplayingimage is true, which includes the half-second closing delay.
    /// </summary>
    public void SaveCgToDisk() {
        #region 目标文件夹
        DirectoryInfo dataFolder = new DirectoryInfo(Application.dataPath);
        string folder = dataFolder.Parent + "/CG/";
        #endregion
        if (IsDisplayingimage) {
            if (!Directory.Exists(folder))//如果不存在就创建file文件夹
            {
                Directory.CreateDirectory(folder);
            }
            SaveSpriteToFile(Image.GetComponent<Image>().sprite, folder + ActiveCGname + ".png");
        }
    }

    private void SaveSpriteToFile(Sprite sprite, string path) {

        // Encodes the sprite's whole texture, not only the sprite's own rectangle.
        File.WriteAllBytes(path, sprite.texture.EncodeToPNG());

        GameObject doneText = Instantiate(SaveDoneText);
        // Passing false keeps the prefab's local layout relative to this object instead of its
        // world position.
        doneText.transform.SetParent(transform, false);
        doneText.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("Title.SaveDone");
    }

    /// <summary>
    /// A press on the tab already open returns early. A value outside 1 to 3 still updates
    /// selectedChapter but leaves every panel unchanged.
    /// </summary>
    public void ButtonPressed(int chapter) {
        Debug.Log("Yes!");
        if (selectedChapter == chapter)
            return;

        selectedChapter = chapter;
        switch (chapter) {
            case 1:
                MyChangeButtonState(Button_Chapter1, true);
                MyChangeButtonState(Button_Chapter2, false);
                MyChangeButtonState(Button_Chapter3, false);
                Obj_Chapter1.SetActive(true);
                Obj_Chapter2.SetActive(false);
                Obj_Chapter3.SetActive(false);
                break;
            case 2:
                MyChangeButtonState(Button_Chapter1, false);
                MyChangeButtonState(Button_Chapter2, true);
                MyChangeButtonState(Button_Chapter3, false);
                Obj_Chapter1.SetActive(false);
                Obj_Chapter2.SetActive(true);
                Obj_Chapter3.SetActive(false);
                break;
            case 3:
                MyChangeButtonState(Button_Chapter1, false);
                MyChangeButtonState(Button_Chapter2, false);
                MyChangeButtonState(Button_Chapter3, true);
                Obj_Chapter1.SetActive(false);
                Obj_Chapter2.SetActive(false);
                Obj_Chapter3.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Finds the matching tab by reference among the three chapter fields, then uses SetNativeSize
    /// to resize it to the chosen sprite. An object matching none of them is left as it is.
    /// </summary>
    private void MyChangeButtonState(GameObject buttonobj, bool IsActive) {
        Image buttonImage = buttonobj.GetComponent<Image>();
        if (buttonobj == Button_Chapter1) {
            if (IsActive) { 
                buttonImage.sprite = ButtonSprite_Chapter1_Active;
                buttonImage.SetNativeSize();
            }
            else {
                buttonImage.sprite = ButtonSprite_Chapter1_InActive;
                buttonImage.SetNativeSize();
            }
        } else if (buttonobj == Button_Chapter2) {
            if (IsActive) {
                buttonImage.sprite = ButtonSprite_Chapter2_Active;
                buttonImage.SetNativeSize();
            }
            else {
                buttonImage.sprite = ButtonSprite_Chapter2_InActive;
                buttonImage.SetNativeSize();
            }
        }
        else if (buttonobj == Button_Chapter3) {
            if (IsActive) {
                buttonImage.sprite = ButtonSprite_Chapter3_Active;
                buttonImage.SetNativeSize();
            }
            else {
                buttonImage.sprite = ButtonSprite_Chapter3_InActive;
                buttonImage.SetNativeSize();
            }
        }
    }

}
