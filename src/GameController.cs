/*
 * Keeps game progress, house-scene puzzle state, album and ending unlocks, the item inventory and
 * settings in one object that survives scene loads. The _instance accessor finds or creates it on
 * first use and calls Init, which makes it persistent and loads saved values. Storage goes through
 * FileBasedPrefs; when a key is missing there, a PlayerPrefs value is copied across if one exists,
 * otherwise the default is written. Bool arrays are stored as strings with one '1' or '0' per
 * entry. ManualySave runs in SaveDataToDisk, SaveLanguage and the max-level setters;
 * SaveAlbumData, SaveEndingData and MySetData don't call it themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public float volume_music = 0.5f;
    public float volume_soundeffect = 0.5f;

    public bool IsChapter1_Success = false;
    public bool IsChapter2_Movie_Success = false;
    public bool IsChapter2_AllLike = false;
    public int Int_Chapter3_Resturant_Found = 0;
    public bool IsChapter3_FindResturantPerfect = false;
    public bool IsChapter3_FindResturantPerfectBefore = false;
    public bool IsChapter4_Food_Success = false;
    public bool IsChapter5_HoldHand_Success = false;
    public bool IsChapter6_Common_Success = false;
    public bool IsChapter7_Argue_Success = false;
    public bool IsChapter8_Listen_Success = false;
    public bool IsChapter9_Contain_Success = false;

    public bool IsBE = false;
    public bool IsGE = false;
    public bool IsPE = false;

    public bool IsGamePaused = false;

    /// <summary>
    /// Defaults to true, unlike the other success flags.
    /// </summary>
    public bool IsLevel22Success = true;

    ////House Scene
    public bool IsLevel24Success = false;
    public int Chapter2EndLevel = 0;

    public bool IsLevel31Asked = false;
    public bool IsLivingRoomFirstTime = true;
    public bool IsRefrigeFirstTime = true;
    public bool IsGiftBoxFirstTime = true;
    public bool IsExpressBoxFirstTime = true;
    public bool IsCatToiletFirstTime = true;
    public bool IsGetPlanPaper = false;
    public bool IsGetDirtyCloth = false;
    public bool IsContainerFirstTime = true;
    public bool IsBoxOpened = false;
    public bool IsWashMachineFirst = true;
    public bool IsWashMachineWorking = false;
    public bool IsPlantWet = false;
    public bool IsCleanClothInCloset = false;
    public int GiftBoxStateNight = 0;
    public bool IsCakeEaten = false;
    public bool IsBalconyLightOn = false;
    public bool IsGotNecklace = false;
    public bool IsGotBalconyPaper = false;
    public bool IsLivingRoomFirstTime_Night = true;
    public bool IsGiftBoxFirstTimeNight = true;
    public bool IsDoubtBefore = true;

    ////AlbumState
    public bool[] Chapter1_AlbumState = new bool[20];
    /// <summary>
    /// Like the chapter 1 array above, each length sets how many characters are read from and
    /// written to that chapter's stored album string.
    /// </summary>
    public bool[] Chapter2_AlbumState = new bool[14];
    public bool[] Chapter3_AlbumState = new bool[12];

    /// <summary>
    /// Filled from the stored ending strings on load; entries 0 to 2 are then also set when
    /// Chapter1_AlbumState entries 15 to 17 are set.
    /// </summary>
    public bool[] Chapter1_Ending = new bool[3];
    public bool[] Chapter2_Ending = new bool[3];
    public bool[] Chapter3_Ending = new bool[2];

    public bool IsFirstItem = true;
    /// <summary>
    /// An index into Itemlist, not an item id; SelectNextItem moves it around the list.
    /// </summary>
    public int ItemSelected_Id = 0;
    /// <summary>
    /// Itemlist_Lost never removes entries, only marks them IsHave false, so ItemSelected_Id stays
    /// a valid index; InitLevel3Data replaces the whole list.
    /// </summary>
    public List<MyItem> Itemlist = new List<MyItem>();
    /// <summary>
    /// InitLevel3Data resets it to this same nine-character value.
    /// </summary>
    public string PassWordNow = "000000000";

    public int GirlName1Num = 0;
    public int GirlName2Num = 0;
    public int GirlName3Num = 0;
    public long GirlName1TotalNum = 0;
    public long GirlName2TotalNum = 0;
    public long GirlName3TotalNum = 0;
    public string UserBoyName;
    public string UserGirlName;
    public string GirlCustomizeName = "";

    public int Chapter2_MaxLevel = 0;
    public int Chapter3_MaxLevel = 0;
    public string language;
    public bool IsPlayerCanClick = true;

    private static GameController gamecontroller;
    /// <summary>
    /// Uses the cached reference, else the first GameController found in the scene, else a new
    /// GameObject with one added. Init runs whenever the cache is refilled, so loading happens on
    /// first access and not in the empty Awake. Unity's bool conversion treats a destroyed instance
    /// as false, so a destroyed one gets replaced.
    /// </summary>
    public static GameController _instance
    {
        get
        {
            if (!gamecontroller)
            {
                gamecontroller = FindObjectOfType(typeof(GameController)) as GameController;
                if (!gamecontroller)
                {
                    //If it is still null, create a new instance
                    GameObject obj = new GameObject("GameController");
                    gamecontroller = obj.AddComponent<GameController>();
                    gamecontroller.Init();
                }
                else
                {
                    gamecontroller.Init();
                }
            }

            return gamecontroller;
        }
    }

    void Awake()
    {
    }

    void Init()
    {
        // Keeps the object across scene loads, so flags set in one scene remain for the next.
        DontDestroyOnLoad(this.gameObject);
        LoadDataFromDisk();
    }

    public void UnLockAlbum(int chapter, int id)
    {
        bool IsNew = false;
        switch (chapter)
        {
            case 1:
                // IsNew is true only when the entry was false before, so repeat unlocks write
                // nothing; e.g. a second UnLockAlbum(1, 15) leaves IsNew false.
                IsNew = !Chapter1_AlbumState[id];
                Chapter1_AlbumState[id] = true;
                break;
            case 2:
                IsNew = !Chapter2_AlbumState[id];
                Chapter2_AlbumState[id] = true;
                break;
            case 3:
                IsNew = !Chapter3_AlbumState[id];
                Chapter3_AlbumState[id] = true;
                break;
            default:
                // Chapters other than 1 to 3 change no array but still trigger a save.
                IsNew = true;
                break;
        }

        if (IsNew)
        {
            SaveAlbumData();
            SaveDataToDisk();
        }
    }

    /// <summary>
    /// Encodes each album array with MyBoolDataToString and flushes nothing; UnLockAlbum follows it
    /// with SaveDataToDisk.
    /// </summary>
    public void SaveAlbumData()
    {
        FileBasedPrefs.SetString("Chapter1_Album", MyBoolDataToString(Chapter1_AlbumState));
        FileBasedPrefs.SetString("Chapter2_Album", MyBoolDataToString(Chapter2_AlbumState));
        FileBasedPrefs.SetString("Chapter3_Album", MyBoolDataToString(Chapter3_AlbumState));
    }

    void LoadDataFromDisk()
    {
        // An empty value means no language is stored yet. MyGetData writes the empty default when
        // the key is absent, so the fallback below runs on every load until SaveLanguage stores
        // one.
        language = MyGetData("language", "");
        if (language == "")
        {
            // Uses the system language when LanguageManager supports it, otherwise English; the
            // result is kept only in the field.
            string LanguageSystemNow = LanguageManager.Instance.GetSystemLanguage();
            if (LanguageManager.Instance.IsLanguageSupported(LanguageSystemNow))
            {
                language = LanguageSystemNow;
            }
            else
            {
                language = "en";
            }
        }

        LoadAlbumFromDisk(Chapter1_AlbumState, 1);
        LoadAlbumFromDisk(Chapter2_AlbumState, 2);
        LoadAlbumFromDisk(Chapter3_AlbumState, 3);

        LoadClearDataFromDisk(Chapter1_Ending, 1);
        LoadClearDataFromDisk(Chapter2_Ending, 2);
        LoadClearDataFromDisk(Chapter3_Ending, 3);

        Chapter2_MaxLevel = MyGetData("Chapter2_MaxLevel", 0);
        Chapter3_MaxLevel = MyGetData("Chapter3_MaxLevel", 0);

        // Chapter 1 endings are also derived from album entries 15, 16 and 17, so an album unlock
        // marks the matching ending even if the ending string lacks it; these derived flags aren't
        // written back here.
        if (Chapter1_AlbumState[15])
        {
            Chapter1_Ending[0] = true;
        }

        if (Chapter1_AlbumState[16])
        {
            Chapter1_Ending[1] = true;
        }

        if (Chapter1_AlbumState[17])
        {
            Chapter1_Ending[2] = true;
        }

        // Flushes the keys that MyGetData and the loaders copied from PlayerPrefs or filled with
        // defaults.
        SaveDataToDisk();
    }

    /// <summary>
    /// Copies the chapter's album string from PlayerPrefs into FileBasedPrefs only when
    /// FileBasedPrefs lacks it, then decodes it into the given array in place.
    /// </summary>
    void LoadAlbumFromDisk(bool[] albumstate, int chapter)
    {
        string chapterKey = "";
        chapterKey = "Chapter" + chapter.ToString() + "_Album";
        if (PlayerPrefs.HasKey(chapterKey))
        {
            if (!FileBasedPrefs.HasKey(chapterKey))
            {
                FileBasedPrefs.SetString(chapterKey, PlayerPrefs.GetString(chapterKey));
            }
        }

        string check = FileBasedPrefs.GetString(chapterKey, "");
        // With no stored string, every entry is cleared.
        if (check == "")
        {
            for (int i = 0; i < albumstate.Length; i++)
            {
                albumstate[i] = false;
            }
            return;
        }

        // Character i sets entry i: '1' gives true and any other character false; e.g. "1010"
        // yields true, false, true, false. Characters past the array length are ignored.
        char[] array = check.ToCharArray();
        for (int i = 0; i < albumstate.Length; i++)
        {
            if (array[i] == '1')
            {
                albumstate[i] = true;
            }
            else
            {
                albumstate[i] = false;
            }
        }

    }

    /// <summary>
    /// Uses the same encoding as SaveAlbumData, under the _EndingData keys that
    /// LoadClearDataFromDisk reads; nothing is flushed here.
    /// </summary>
    public void SaveEndingData()
    {
        FileBasedPrefs.SetString("Chapter1_EndingData", MyBoolDataToString(Chapter1_Ending));
        FileBasedPrefs.SetString("Chapter2_EndingData", MyBoolDataToString(Chapter2_Ending));
        FileBasedPrefs.SetString("Chapter3_EndingData", MyBoolDataToString(Chapter3_Ending));
    }

    /// <summary>
    /// Same migration and decoding as LoadAlbumFromDisk, for the chapter's _EndingData key.
    /// </summary>
    void LoadClearDataFromDisk(bool[] EndingData, int chapter)
    {
        string chapterKey = "";
        chapterKey = "Chapter" + chapter.ToString() + "_EndingData";
        if (PlayerPrefs.HasKey(chapterKey))
        {
            if (!FileBasedPrefs.HasKey(chapterKey))
            {
                FileBasedPrefs.SetString(chapterKey, PlayerPrefs.GetString(chapterKey));
            }
        }

        string check = FileBasedPrefs.GetString(chapterKey, "");
        if (check == "")
        {
            for (int i = 0; i < EndingData.Length; i++)
            {
                EndingData[i] = false;
            }
            return;
        }

        char[] array = check.ToCharArray();
        for (int i = 0; i < EndingData.Length; i++)
        {
            if (array[i] == '1')
            {
                EndingData[i] = true;
            }
            else
            {
                EndingData[i] = false;
            }
        }
    }

    /// <summary>
    /// Looks in FileBasedPrefs first, then in PlayerPrefs (copying the value across), and otherwise
    /// stores and returns defalut; after any call the key exists in FileBasedPrefs.
    /// </summary>
    int MyGetData(string key, int defalut = 0)
    {
        if (FileBasedPrefs.HasKey(key))
        {
            return FileBasedPrefs.GetInt(key, 0);
        }
        else
        {
            if (PlayerPrefs.HasKey(key))
            {
                FileBasedPrefs.SetInt(key, PlayerPrefs.GetInt(key));
                return PlayerPrefs.GetInt(key);
            }
            else
            {
                FileBasedPrefs.SetInt(key, defalut);
                return defalut;
            }
        }
    }

    /// <summary>
    /// String counterpart of the int overload, with the same lookup order and write-back.
    /// </summary>
    string MyGetData(string key, string defalut)
    {
        if (FileBasedPrefs.HasKey(key))
        {
            return FileBasedPrefs.GetString(key, "");
        }
        else
        {
            if (PlayerPrefs.HasKey(key))
            {
                FileBasedPrefs.SetString(key, PlayerPrefs.GetString(key));
                return PlayerPrefs.GetString(key);
            }
            else
            {
                FileBasedPrefs.SetString(key, defalut);
                return defalut;
            }
        }
    }

    /// <summary>
    /// Stores LanguageManager's current language, not the language field, and flushes at once.
    /// </summary>
    public void SaveLanguage()
    {
        FileBasedPrefs.SetString("language", LanguageManager.Instance.language);
        FileBasedPrefs.ManualySave();
    }

    /// <summary>
    /// Stores the bool as 1 or 0; SaveDataToDisk is needed to flush it.
    /// </summary>
    public void MySetData(string key, bool state)
    {
        FileBasedPrefs.SetInt(key, state ? 1 : 0);
    }

    public void SaveDataToDisk()
    {
        FileBasedPrefs.ManualySave();
    }

    /// <summary>
    /// Appends one '1' or '0' per entry in order; e.g. {true, false, true} gives "101", and an
    /// empty array gives an empty string.
    /// </summary>
    string MyBoolDataToString(bool[] booldata)
    {
        string newdata = "";

        for (int i = 0; i < booldata.Length; i++)
        {
            if (booldata[i])
            {
                newdata += "1";
            }
            else
            {
                newdata += "0";
            }
        }

        return newdata;
    }

    /// <summary>
    /// Only the length of booldata is used, not its contents; a new array is returned, decoded the
    /// same way as in the loaders.
    /// </summary>
    bool[] MyStringToBool(bool[] booldata, string str)
    {
        bool[] output = new bool[booldata.Length];
        if (str == "")
        {
            for (int i = 0; i < output.Length; i++)
            {
                output[i] = false;
            }
        }
        else
        {
            char[] array = str.ToCharArray();
            for (int i = 0; i < output.Length; i++)
            {
                if (array[i] == '1')
                {
                    output[i] = true;
                }
                else
                {
                    output[i] = false;
                }
            }
        }
        return output;
    }

    /// <summary>
    /// Only ever raises the stored maximum, and saves at once; e.g. with the maximum at 3, level 2
    /// or 3 changes nothing and level 5 stores 5.
    /// </summary>
    public void SetChapter2MaxLevel(int level)
    {
        if (level > Chapter2_MaxLevel)
        {
            Chapter2_MaxLevel = level;
            FileBasedPrefs.SetInt("Chapter2_MaxLevel", Chapter2_MaxLevel);
            FileBasedPrefs.ManualySave();
        }
    }

    public void SetChapter3MaxLevel(int level)
    {
        if (level > Chapter3_MaxLevel)
        {
            Chapter3_MaxLevel = level;
            FileBasedPrefs.SetInt("Chapter3_MaxLevel", Chapter3_MaxLevel);
            FileBasedPrefs.ManualySave();
        }
    }

    /// <summary>
    /// Clears IsFirstItem through _instance rather than this object. The list accepts duplicates,
    /// and ItemUIController is told only after the item is added.
    /// </summary>
    public void Itemlist_Add(MyItem item)
    {
        _instance.IsFirstItem = false;
        Itemlist.Add(item);
        ItemUIController._instance.OnAddNewItem();
    }

    public void Itemlist_Lost(MyItem.ItemIdType id)
    {
        bool IsLostSelected = false;
        // Checked before IsHave is cleared, because Itemlist_IsSelecting returns false once the
        // selected entry is no longer held.
        IsLostSelected = Itemlist_IsSelecting(id);

        // Every entry with this id is marked as not held, and all of them stay in the list.
        for (int a = 0; a < Itemlist.Count; a++)
        {
            if (Itemlist[a].ItemId == id)
            {
                Itemlist[a].IsHave = false;
            }
        }

        if (IsLostSelected)
        {
            // The selection moves right to the next held item before the UI refreshes.
            SelectNextItem(true);
            ItemUIController._instance.UpdateUIContent();
        }
    }

    public void SelectNextItem(bool IsRight)
    {
        int steps = 0;
        do
        {
            // After more than Itemlist.Count moves, a full lap with no held item, the selection
            // resets to 0.
            if (steps > Itemlist.Count)
            {
                ItemSelected_Id = 0;
                return;
            }

            if (IsRight)
            {
                ItemSelected_Id = ItemSelected_Id + 1;
            }
            else
            {
                // Adding Count before the modulo keeps the index non-negative; e.g. with 4 items
                // and index 0, 0 - 1 + 4 = 3 and 3 % 4 = 3.
                ItemSelected_Id = ItemSelected_Id - 1 + Itemlist.Count;
            }

            steps++;
            // Moving right from the last index wraps to 0; e.g. 3 + 1 = 4 and 4 % 4 = 0. The loop
            // stops on the first entry with IsHave set.
            ItemSelected_Id = ItemSelected_Id % (Itemlist.Count);
        } while (!Itemlist[ItemSelected_Id].IsHave);
    }

    /// <summary>
    /// True only if some entry with this id is still held; an empty list returns false.
    /// </summary>
    public bool Itemlist_IsHave(MyItem.ItemIdType id)
    {
        bool result = false;
        if (Itemlist.Count == 0)
        {
            return result;
        }

        for (int a = 0; a < Itemlist.Count; a++)
        {
            if (Itemlist[a].ItemId == id && Itemlist[a].IsHave)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike Itemlist_IsHave, this ignores IsHave, so an item that was added and later lost still
    /// counts.
    /// </summary>
    public bool Itemlist_IsHaveOnce(MyItem.ItemIdType id)
    {
        bool result = false;
        if (Itemlist.Count == 0)
        {
            return result;
        }

        for (int a = 0; a < Itemlist.Count; a++)
        {
            if (Itemlist[a].ItemId == id)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Checks only the entry at ItemSelected_Id, which must match the id and still be held.
    /// </summary>
    public bool Itemlist_IsSelecting(MyItem.ItemIdType id)
    {
        if (Itemlist.Count == 0)
        {
            return false;
        }

        if (Itemlist[ItemSelected_Id].ItemId == id && Itemlist[ItemSelected_Id].IsHave)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Resets the inventory and house-scene state to the fields' initial values; the new list drops
    /// all items. Album, ending, chapter success and settings fields are left unchanged.
    /// </summary>
    public void InitLevel3Data()
    {
        IsFirstItem = true;
        Itemlist = new List<MyItem>();
        PassWordNow = "000000000";

        IsLevel31Asked = false;

        IsLivingRoomFirstTime = true;
        IsRefrigeFirstTime = true;
        IsGiftBoxFirstTime = true;
        IsExpressBoxFirstTime = true;
        IsCatToiletFirstTime = true;

        IsGetPlanPaper = false;
        IsGetDirtyCloth = false;

        IsContainerFirstTime = true;
        IsBoxOpened = false;

        IsWashMachineFirst = true;
        IsWashMachineWorking = false;

        IsPlantWet = false;

        IsCleanClothInCloset = false;

        GiftBoxStateNight = 0;
        IsLivingRoomFirstTime_Night = true;
        IsGiftBoxFirstTimeNight = true;

        IsDoubtBefore = true;

        IsCakeEaten = false;

        IsBalconyLightOn = false;

        IsGotNecklace = false;
        IsGotBalconyPaper = false;

        ItemSelected_Id = 0;
    }

    /// <summary>
    /// True when IsCatToiletFirstTime is cleared and the other three flags are set. Each true
    /// result calls UnLockAlbum(3, 6), which saves only the first time.
    /// </summary>
    public bool CheckAllHouseWorkDone()
    {
        if (!IsCatToiletFirstTime
            && IsWashMachineWorking
            && IsPlantWet
            && IsCleanClothInCloset)
        {
            UnLockAlbum(3, 6);
            return true;
        }

        return false;
    }
}
