/*
 * Lazily located scene singleton that controls one menu button. It switches the button's Button
 * component and its group's grid layout, and reads or sets the button's local position and scale.
 * The first access to _instance finds an active instance and runs Init, which caches the
 * GridLayoutGroup; SetMenuLayoutGroupEnable depends on that cache.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonController: MonoBehaviour {
    private static MenuButtonController MenuManager;
    public static MenuButtonController _instance
    {
        get
        {
            // Unity's overloaded bool check also treats a destroyed instance as missing, so a
            // later scene's instance is found and initialised again.
            if (!MenuManager)
            {
                // FindObjectOfType returns only an active instance; if none exists the error is
                // logged and null is returned.
                MenuManager = FindObjectOfType(typeof(MenuButtonController)) as MenuButtonController;
                if (!MenuManager)
                    Debug.LogError("There needs to be one active MenuButtonController script on a GameObject in your scene.");
                else
                {
                    // init on start
                    MenuManager.Init();
                }
            }
            return MenuManager;
        }
    }

    public Canvas parentCanvas;
    public GameObject ButtonGroup;
    public GameObject Button1;
    private GridLayoutGroup layoutgroup;


    void Init()
    {
        layoutgroup = ButtonGroup.GetComponent<GridLayoutGroup>();
    }

    public void SetMenuLayoutGroupEnable(bool state)
    {
        // layoutgroup is only set by Init, which runs solely through _instance; calling this on a
        // reference obtained otherwise finds it null.
        layoutgroup.enabled = state;
    }

    public void SetEnableMenu(bool state)
    {
        Button1.GetComponent<Button>().enabled = state;
    }

    public void SetMenuPosition(Vector3 p)
    {
        Button1.GetComponent<RectTransform>().localPosition = p;
    }

    public void SetMenuScale(Vector3 s)
    {
        Button1.GetComponent<RectTransform>().localScale = s;
    }

    public Vector3 GetMenuPosition()
    {
        return Button1.GetComponent<RectTransform>().localPosition;
    }
}
