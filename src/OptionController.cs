/*
 * Backs the options panel: Start fills the controls from the current screen and GameController
 * state. The title panel gets resolution, fullscreen and language controls, and the in-game panel
 * gets localised labels. UpdateVolume pushes the sliders into GameController, the scene's music
 * sources and the music and sound-effect mixers; UpdateSolution applies the chosen resolution;
 * ChangeLanguge switches, saves and announces the language.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionController : MonoBehaviour
{

    GameObject fungusmanager;

    public Slider slider_music;
    public Slider slider_SE;

    public Text Text_music;
    public Text Text_SE;
    public Text Text_BackToTitle;
    public bool IsTitle;

    public Dropdown dropdown_solution;

    public Toggle FullScreenToggle;

    public Toggle Toggle_schinese;
    public Toggle Toggle_tchinese;
    public Toggle Toggle_english;
    public Toggle Toggle_japan;
    public Toggle Toggle_spainish;
    public Toggle Toggle_russian;
    public Toggle Toggle_italian;
    public Toggle Toggle_portuguese;
    public Toggle Toggle_polish;
    public Toggle Toggle_korean;
    public Toggle Toggle_french;
    public Toggle Toggle_germany;


    public GameObject MusicContainInScene;
      
    AudioSource[] Music_AudiosInScene;

    bool IsInited;

    // Use this for initialization
    void Start()
    {

        if (IsTitle)
        {
            // Width bands pick the dropdown index: under 750 gives 0, up to 999 gives 1, up to
            // 1099 gives 2, up to 1299 gives 3, up to 1699 gives 4, and anything wider gives 5; a
            // 1280-wide screen selects 3.
            if (Screen.width < 750)
            {
                dropdown_solution.value = 0;
            }
            else if (Screen.width < 1000)
            {
                dropdown_solution.value = 1;
            }
            else if (Screen.width < 1100)
            {
                dropdown_solution.value = 2;
            }
            else if (Screen.width < 1300)
            {
                dropdown_solution.value = 3;
            }
            else if (Screen.width < 1700)
            {
                dropdown_solution.value = 4;
            }
            else
            {
                dropdown_solution.value = 5;

            }

            FullScreenToggle.isOn = Screen.fullScreen;

            // An unlisted language code turns on no toggle.
            switch (GameController._instance.language)
            {
                case "en":Toggle_english.isOn = true;
                    break;
                case "ja":Toggle_japan.isOn = true;
                    break;
                case "zh-CN":Toggle_schinese.isOn = true;
                    break;
                case"zh-TW":Toggle_tchinese.isOn = true;
                    break;
                case "es": Toggle_spainish.isOn = true;
                    break;
                case "ru": Toggle_russian.isOn = true;
                    break;
                case "it": Toggle_italian.isOn = true;
                    break;
                case "pt":Toggle_portuguese.isOn = true;
                    break;
                case "pl":Toggle_polish.isOn = true;
                    break;
                case "ko":Toggle_korean.isOn = true;
                    break;
                case "fr":Toggle_french.isOn = true;
                    break;
                case "de": Toggle_germany.isOn = true;
                    break;
            }

        }
        else
        {           
            Text_music.text = LanguageManager.Instance.GetTextValue("Title.Music");
            Text_SE.text = LanguageManager.Instance.GetTextValue("Title.SE");
            Text_BackToTitle.text = LanguageManager.Instance.GetTextValue("Title.ToTitle");        
        }


        // The sliders are set before IsInited becomes true, so any UpdateVolume call made
        // meanwhile returns without writing back.
        UpdateSlider();       
        fungusmanager = GameObject.Find("FungusManager");
        if (MusicContainInScene!=null)
        {
            // Collected once here, so music sources added later are not adjusted.
            Music_AudiosInScene = MusicContainInScene.GetComponentsInChildren<AudioSource>();
        }
        IsInited = true;

    }


    public void UpdateSlider()
    {
        slider_music.value = GameController._instance.volume_music;
        slider_SE.value= GameController._instance.volume_soundeffect;

    }


    public void UpdateVolume()
    {
        // Returns until Start has finished and while the panel's own object is inactive.
        if (!IsInited)
        {
            return;
        }


        if (!gameObject.activeSelf)
        {
            return;
        }

        GameController._instance.volume_music = slider_music.value;
        GameController._instance.volume_soundeffect = slider_SE.value;
        //更新声音
        if (Music_AudiosInScene!=null)
        {

            foreach (var item in Music_AudiosInScene)
            {
                item.volume = GameController._instance.volume_music;
            }

        }

        // Mixer updates need FungusManager; when it was not found, this call only searches again
        // and a later call applies the mixers.
        if (fungusmanager != null)
        {
            fungusmanager.GetComponent<Fungus.MusicManager>().SetVolumeByMixer(GameController._instance.volume_music);
            MySEController._instance.UpdateVolume();
            MyBigVolumeSEController._instance.UpdateVolume();
        }
        else
        {
            fungusmanager = GameObject.Find("FungusManager");
        }

    }

    public void UpdateSolution()
    {


        // The option label must read WIDTHxHEIGHT: "1280x720" splits into 1280 and 720, and other
        // text makes int.Parse throw.
        string str = dropdown_solution.options[dropdown_solution.value].text;

        string[] strs = str.Split('x');

        int width = int.Parse(strs[0]);
        int height = int.Parse(strs[1]);
        // Fullscreen comes from the toggle's current state, not from Screen.fullScreen.
        bool isfull = FullScreenToggle.isOn;

        Screen.SetResolution(width, height, isfull);

    }

    /// <summary>
    /// 选项界面语言转换
    /// </summary>
    public void ChangeLanguge(GameObject obj)
    {

        // Falls back to "en" for an object name not listed below.
        string lang = "en";
        switch (obj.name)
        {
            case "schinese":
                lang = "zh-CN";
                break;
            case "tchinese":
                lang = "zh-TW";
                break;
            case "english":
                lang = "en";
                break;
            case "japanese":
                lang = "ja";
                break;
            case "italian":
                lang = "it";
                break;
            case "spanish":
                lang = "es";
                break;
            case "russian":
                lang = "ru";
                break;
            case "portuguese":
                lang = "pt";
                break;
            case "polish":
                lang = "pl";
                break;
            case "korean":
                lang = "ko";
                break;
            case "french":
                lang = "fr";
                break;
            case "germany":
                lang = "de";
                break;

        }

        // The language is applied to LanguageManager, stored and saved in GameController, and then
        // LanguageChanged tells listeners.
        LanguageManager.Instance.ChangeLanguage(lang);
        GameController._instance.language = lang;
        GameController._instance.SaveLanguage();
        MyEventManager.TriggerEvent("LanguageChanged");

    }


}
