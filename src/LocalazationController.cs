/*
 * Keeps the title screen's logo and cast image in step with the current language. On Start it
 * clears the language-change listeners and registers UpdateText. It then asks LanguageManager to
 * switch to GameController's saved language, but only if that differs from the current one.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalazationController : MonoBehaviour {

    public GameObject title_CH_CN;
    public GameObject title_CH_TW;
    public GameObject title_EN;
    public GameObject title_JA;

    public Sprite Cast_schinese;
    public Sprite Cast_tchinese;
    public Sprite Cast_english;
    public Image CastObj;

    void Start() {
        LanguageManager.Instance.CleanLanguageChangedListener();
        LanguageManager.Instance.addLanguageChangedListener(new ChangeLanguageEventHandler(UpdateText));
        InitLanguage();
    }

    private void InitLanguage() {
        if (GameController._instance.language != LanguageManager.Instance.language) {
            LanguageManager.Instance.ChangeLanguage(GameController._instance.language);
        }
    }

    /// <summary>
    /// Shows exactly one of the four title objects and picks a cast sprite. There is no Japanese
    /// cast sprite, so "ja" uses Cast_english. Any other code, such as "ko", falls back to the
    /// English title and cast image, the same as "en".
    /// </summary>
    public void UpdateText(LanguageManager thislanguage) {
        switch (thislanguage.language) {
            case "en":
                title_CH_CN.SetActive(false);
                title_CH_TW.SetActive(false);
                title_EN.SetActive(true);
                title_JA.SetActive(false);
                CastObj.sprite = Cast_english;
                break;
            case "ja":
                title_CH_CN.SetActive(false);
                title_CH_TW.SetActive(false);
                title_EN.SetActive(false);
                title_JA.SetActive(true);
                CastObj.sprite = Cast_english;
                break;
            case "zh-TW":
                title_CH_CN.SetActive(false);
                title_CH_TW.SetActive(true);
                title_EN.SetActive(false);
                title_JA.SetActive(false);
                CastObj.sprite = Cast_tchinese;
                break;
            case "zh-CN":
                title_CH_CN.SetActive(true);
                title_CH_TW.SetActive(false);
                title_EN.SetActive(false);
                title_JA.SetActive(false);
                CastObj.sprite = Cast_schinese;
                break;
            default:
                title_CH_CN.SetActive(false);
                title_CH_TW.SetActive(false);
                title_EN.SetActive(true);
                title_JA.SetActive(false);
                CastObj.sprite = Cast_english;
                break;
        }
    }
}
