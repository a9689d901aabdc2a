/*
 * Applies GameController's language on start, then fills the Text with the localized reminder
 * title.
 */
using UnityEngine;
using UnityEngine.UI;
public class Reminder : MonoBehaviour
{
    public Text reminder;

    void Start()
    {
        LanguageManager.Instance.ChangeLanguage(GameController._instance.language);
        Updatetext();
    }

    void Updatetext()
    {
        reminder.text = LanguageManager.Instance.GetTextValue("Title.Reminder");
    }
}
