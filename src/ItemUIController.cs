/*
 * Shows the selected inventory item from GameController in a UI icon and runs a close-up of it.
 * Left and right buttons move the selection through GameController and refresh the icon, whose
 * sprite is chosen from the selected entry's ItemId. The close-up is two coroutines used in order:
 * the start clones ItemCloseUpOrigin, fades it in with the item's sprite and runs the Fungus
 * "ItemText" block with the item's name, and the end fades that same clone out, raises
 * "ItemTextDone" and destroys it.
 */
using UnityEngine;
using System.Collections;
using Fungus;
using System.Collections.Generic;
using UnityEngine.UI;
public class ItemUIController : MonoBehaviour {

    public Sprite Sprite_Plate;
    public Sprite Sprite_ElectricPen;
    public Sprite Sprite_Key;
    public Sprite Sprite_PlanPaper;
    public Sprite Sprite_DirtyCloth;
    public Sprite Sprite_CleanCloth;
    public Sprite Sprite_Necklace;
    public Sprite Sprite_PassWordPaper;


    public Image ItemIcon;

    public GameObject ItemCloseUpOrigin;
    GameObject ItemCloseUpObj;

    public Flowchart mainflow;

    static ItemUIController itemuicontroller;
    /// <summary>
    /// Finds the instance in the scene on first use; if none exists, creates a bare one whose
    /// sprite and reference fields are unassigned.
    /// </summary>
    public static ItemUIController _instance
    {
        get
        {
            if (!itemuicontroller)
            {
                itemuicontroller = FindObjectOfType(typeof(ItemUIController)) as ItemUIController;
                if (!itemuicontroller)
                {
                    GameObject obj = new GameObject("ItemUIController");
                    itemuicontroller = obj.AddComponent<ItemUIController>();
                }
            }
            return itemuicontroller;
        }
    }

    public void UpdateUIContent()
    {
        // Only whether any item is held is checked; the icon then shows whatever entry
        // ItemSelected_Id points at.
        if (IsHaveNoItem())
        {
            ItemIcon.sprite = null;
            return;
        }
        ItemIcon.sprite = GetSelectedItemSprite();
    }
    /// <summary>
    /// True for an empty list as well as when no entry has IsHave set.
    /// </summary>
    bool IsHaveNoItem()
    {
        List<MyItem> list = GameController._instance.Itemlist;
        bool state = true;
        foreach(MyItem item in list)
        {
            if (item.IsHave)
            {
                state = false; break;
            }
        }
        return state;
    }
    public void NextItem_Right()  //选择右边Item
    {
        GameController._instance.SelectNextItem(true);
        UpdateUIContent();
    }
    public void NextItem_Left() //左
    {
        GameController._instance.SelectNextItem(false);
        UpdateUIContent();
    }
    public void OnAddNewItem()
    {
        List<MyItem> list = GameController._instance.Itemlist;
        // Selects the last entry; with an empty list this sets -1, but UpdateUIContent then
        // returns early because nothing is held.
        GameController._instance.ItemSelected_Id = list.Count - 1;
        UpdateUIContent();
    }
    public void ItemClicked()
    {
        // "SelectedItemClicked" is raised only while at least one item is held.
        if (!IsHaveNoItem())
            MyEventManager.TriggerEvent("SelectedItemClicked");
    }
    public void OnItemCloseUpStart()
    {
        StartCoroutine(ItemCloseUpStartHandle());
    }
    IEnumerator ItemCloseUpStartHandle()
    {
        ItemCloseUpObj = Object.Instantiate(ItemCloseUpOrigin);
        // The clone is made transparent at once so its original sprite does not show during the
        // frame before the swap.
        SetNoColor(ItemCloseUpObj);
        //等待物体加载进来
        yield return new WaitForEndOfFrame();

        //替换贴图
        ItemCloseUpObj.GetComponent<SpriteRenderer>().sprite = GetSelectedItemSprite();

        MyColorFadeIn(ItemCloseUpObj, 0.2f);

        // The 0.3-second wait outlasts the 0.2-second fade, so the text starts after the item is
        // fully shown.
        yield return new WaitForSeconds(0.3f);
        // The flowchart receives the item's enum name, for example "Key".
        mainflow.SetStringVariable("ItemSelected", GetSelectedItemName());
        mainflow.ExecuteBlock("ItemText");
    }

    public void OnItemCloseUpEnd()
    {
        StartCoroutine(ItemCloseUpEndHandle());
    }

    IEnumerator ItemCloseUpEndHandle()
    {
        MyColorFadeOut(ItemCloseUpObj, 0.2f);

        // The event goes out at once while the fade runs; the clone is destroyed only after the
        // wait outlasts the fade.
        MyEventManager.TriggerEvent("ItemTextDone");

        yield return new WaitForSeconds(0.3f);

        Destroy(ItemCloseUpObj);
    }


  

    //Tools

    //替换贴图

    Sprite GetSelectedItemSprite()
    {
        List<MyItem> list = GameController._instance.Itemlist;
        Sprite sprite = null;
        if (list.Count > 0)
        {
            // Indexes the list with ItemSelected_Id; an ItemId with no case here leaves the sprite
            // null.
            switch (list[GameController._instance.ItemSelected_Id].ItemId)
            {
                case MyItem.ItemIdType.ElectricPen:
                    sprite = Sprite_ElectricPen;
                    break;
                case MyItem.ItemIdType.Key:
                    sprite = Sprite_Key;
                    break;
                case MyItem.ItemIdType.Plate:
                    sprite = Sprite_Plate;
                    break;
                case MyItem.ItemIdType.PlanPaper:
                    sprite = Sprite_PlanPaper;
                    break;
                case MyItem.ItemIdType.DirtyCloth:
                    sprite = Sprite_DirtyCloth;
                    break;
                case MyItem.ItemIdType.CleanClothes:
                    sprite = Sprite_CleanCloth;
                    break;
                case MyItem.ItemIdType.Necklace:
                    sprite = Sprite_Necklace;
                    break;
                case MyItem.ItemIdType.PassWordPaper:
                    sprite = Sprite_PassWordPaper;
                    break;
            }
        }
        return sprite;
    }

    string GetSelectedItemName()
    {
        List<MyItem> list = GameController._instance.Itemlist;
        string str = "";
        if (list.Count > 0)
        {
            str = list[GameController._instance.ItemSelected_Id].ItemId.ToString();
        }
        else
        {
            str = "";
        }
        return str;
    }

 
    void MyColorFadeIn(GameObject obj, float t = 1f)
    {
        iTween.ColorTo(obj, new Color(1f, 1f, 1f, 1f), t);
    }
    void MyColorFadeOut(GameObject obj, float t = 1f)
    {
        iTween.ColorTo(obj, new Color(1f, 1f, 1f, 0f), t);
    }
    void SetNoColor(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1f, 1f, 1f, 0f), 0f);
    }
    void MyColorTo(GameObject obj, Color c, float time = 1f)
    {
        iTween.ColorTo(obj, iTween.Hash("color", c, "time", time, "easetype", iTween.EaseType.easeInOutCirc));
    }

}
