/*
 * Runs a language selection screen whose single source of truth is the language code string on
 * GameController._instance. Start reads that code, turns on the matching toggle, then refreshes
 * the labels and highlight; OnToggleTrigger does the reverse, mapping a clicked toggle's
 * GameObject name to a code, writing it back, refreshing, and saving. Both paths change the code
 * first and then call UpdateText and UpdateToggleState, because those two read the code rather
 * than taking a parameter. GameStart leaves for the "Reminder" scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SelectLanuageManager : MonoBehaviour
{
    public Toggle Toggle_schinese;
    public Toggle Toggle_tchinese;
    public Toggle Toggle_english;
    public Toggle Toggle_japanese;
    public Toggle Toggle_Spanish;
    public Toggle Toggle_Italian;
    public Toggle Toggle_Russian;
    public Toggle Toggle_Portuguese;
    public Toggle Toggle_Polish;
    public Toggle Toggle_Korean;
    public Toggle Toggle_French;
    public Toggle Toggle_Germany;
    public Text Text_schinese;
    public Text Text_tchinese;
    public Text Text_english;
    public Text Text_japanese;
    public Text Text_Spanish;
    public Text Text_Italian;
    public Text Text_Russian;
    public Text Text_Portuguese;
    public Text Text_Polish;
    public Text Text_Korean;
    public Text Text_French;
    public Text Text_Germany;
    public Text Text_ChooseLanguage;
    public Text Text_StartGame;

    /// <summary>
    /// Filled in Start with the twelve language labels; UpdateToggleState recolors every entry, so
    /// a label left out here keeps whatever color it last had.
    /// </summary>
    private List<Text> alltext = new List<Text>();
    /// <summary>
    /// Color takes components from 0 to 1, so each byte value is divided by 255, e.g. 147 / 255 is
    /// about 0.576.
    /// </summary>
    Color SelectedColor = new Color(147.0f / 255, 166.0f / 255, 184.0f / 255);
    public enum SelectLanguageState { schinese, tchinese, english, japanese ,spanish,italian,russian,portuguese,polish,korean,french,germany}

    // 当前语言选择状态，默认为英文
    private SelectLanguageState state = SelectLanguageState.english;

    private float LastToggleInTime = 0;
    private void Start()
    {
        // vSync is turned off next because Unity ignores targetFrameRate while vSyncCount is
        // nonzero, so both lines are needed to get the 60 fps cap.
        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 0;
        MySEController._instance.ForceSEInit();
        // alltext must be filled before UpdateToggleState runs at the end of Start, or no label
        // gets recolored.
        alltext.Add(Text_schinese);
        alltext.Add(Text_tchinese);
        alltext.Add(Text_english);
        alltext.Add(Text_japanese);
        alltext.Add(Text_Spanish);
        alltext.Add(Text_Italian);
        alltext.Add(Text_Russian);
        alltext.Add(Text_Portuguese);
        alltext.Add(Text_Polish);
        alltext.Add(Text_Korean);
        alltext.Add(Text_French);
        alltext.Add(Text_Germany);
        // A code not listed here leaves state at english and turns no toggle on, while
        // UpdateToggleState then highlights Text_schinese, its fallback.
        switch (GameController._instance.language)
        {
            case "en":
                state = SelectLanguageState.english;
                Toggle_english.isOn = true;
                break;
            case "ja":
                state = SelectLanguageState.japanese;
                Toggle_japanese.isOn = true;
                break;
            case "zh-CN":
                state = SelectLanguageState.schinese;
                Toggle_schinese.isOn = true;
                break;
            case "zh-TW":
                state = SelectLanguageState.tchinese;
                Toggle_tchinese.isOn = true;
                break;
            case "es":
                state = SelectLanguageState.spanish;
                Toggle_Spanish.isOn = true;
                break;
            case "it":
                state = SelectLanguageState.italian;
                Toggle_Italian.isOn = true;
                break;
            case "ru":
                state = SelectLanguageState.russian;
                Toggle_Russian.isOn = true;
                break;
            case "pt":
                state = SelectLanguageState.portuguese;
                Toggle_Portuguese.isOn = true;
                break;
            case "pl":
                state = SelectLanguageState.polish;
                Toggle_Polish.isOn = true;
                break;
            case "ko":
                state = SelectLanguageState.korean;
                Toggle_Korean.isOn = true;
                break;
            case "fr":
                state = SelectLanguageState.french;
                Toggle_French.isOn = true;
                break;
            case "de":
                state = SelectLanguageState.germany;
                Toggle_Germany.isOn = true;
                break;
        }
        UpdateText();
        UpdateToggleState();
    }


    /// <summary>
    /// The match is on the exact GameObject name, e.g. a toggle named "germany" stores "de"; a name
    /// with no case keeps the old code but still refreshes and saves.
    /// </summary>
    public void OnToggleTrigger(GameObject toggle)
    {
        switch (toggle.name)
        {
            case "english":
                GameController._instance.language = "en";
                break;
            case "japanese":
                GameController._instance.language = "ja";
                break;
            case "schinese":
                GameController._instance.language = "zh-CN";
                break;
            case "tchinese":
                GameController._instance.language = "zh-TW";
                break;
            case "spanish":
                GameController._instance.language = "es";
                break;
            case "italian":
                GameController._instance.language = "it";
                break;
            case "russian":
                GameController._instance.language = "ru";
                break;
            case "portuguese":
                GameController._instance.language = "pt";
                break;
            case "polish":
                GameController._instance.language = "pl";
                break;
            case "korean":
                GameController._instance.language = "ko";
                break;
            case "french":
                GameController._instance.language = "fr";
                break;
            case "germany":
                GameController._instance.language = "de";
                break;
        }
        UpdateText();
        UpdateToggleState();
        // The save calls run after the screen is refreshed, so the stored code is the one now
        // shown.
        GameController._instance.SaveLanguage();
        GameController._instance.SaveDataToDisk();

    }
    /// <summary>
    /// 刷新文字显示
    /// </summary>
    void UpdateText()
    {
       
            // ChangeLanguage must come first so the two GetTextValue lookups below return strings
            // in the newly chosen language.
            LanguageManager.Instance.ChangeLanguage(GameController._instance.language);
            Text_ChooseLanguage.text = LanguageManager.Instance.GetTextValue("Language.Select");
            Text_StartGame.text = LanguageManager.Instance.GetTextValue("Language.Entergame");
        


    }
    /// <summary>
    /// 刷新toggle的显示
    /// </summary>
    void UpdateToggleState()
    {
        // Text_schinese is the fallback when the code matches no case below, so an unknown code
        // highlights that label.
        Text selectedtext = Text_schinese;
        switch (GameController._instance.language)
        {
            case "en":
                selectedtext = Text_english;
                break;
            case "ja":
                selectedtext = Text_japanese;
                break;
            case "zh-CN":
                selectedtext = Text_schinese;
                break;
            case "zh-TW":
                selectedtext = Text_tchinese;
                break;
            case "es":
                selectedtext = Text_Spanish;
                break;
            case "it":
                selectedtext = Text_Italian;
                break;
            case "ru":
                selectedtext = Text_Russian;
                break;
            case "pt":
                selectedtext = Text_Portuguese;
                break;
            case "pl":
                selectedtext = Text_Polish;
                break;
            case "ko":
                selectedtext = Text_Korean;
                break;
            case "fr":
                selectedtext = Text_French;
                break;
            case "de":
                selectedtext = Text_Germany;
                break;
        }
        //把选中的标记上颜色
        foreach(var item in alltext)
        {
            if(item==selectedtext)
            {
                item.color = SelectedColor;
            }
            else
            {
                item.color = Color.black;
            }
        }

    }

    public void GameStart()
    {
        // Loads by scene name, so a scene called "Reminder" must be in the build; nothing is saved
        // here because OnToggleTrigger already saved the choice.
        SceneManager.LoadScene("Reminder");
    }

}
