/*
 * Grants chapter 3 items on function-key presses while running in the editor. Each press builds a
 * new MyItem, adds it to GameController's item list and asks ItemUIController to refresh,
 * activating the item bar first when GameController reports the first item.
 */
using UnityEngine;

public class Chapter3TestScript : MonoBehaviour
{
    private GameObject ItemUI;
    public GameObject ItemUIinScene;
    void Start()
    {
        if (ItemUIinScene != null)
        {
            ItemUI = ItemUIinScene;
        }
    }

    void Update()
    {
        // Outside the editor this returns at once, so built players ignore F1 to F7.
        if (Application.isEditor == false)
        {
            return;
        }


        if (Input.GetKeyDown(KeyCode.F1))
        {
            GetItem(MyItem.ItemIdType.Key);
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            GetItem(MyItem.ItemIdType.ElectricPen);
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            GetItem(MyItem.ItemIdType.Necklace);
        }
        if (Input.GetKeyDown(KeyCode.F4))
        {
            GetItem(MyItem.ItemIdType.DirtyCloth);
        }
        if (Input.GetKeyDown(KeyCode.F5))
        {
            GetItem(MyItem.ItemIdType.PassWordPaper);
        }
        if (Input.GetKeyDown(KeyCode.F6))
        {
            GetItem(MyItem.ItemIdType.PlanPaper);
        }
        if (Input.GetKeyDown(KeyCode.F7))
        {
            GetItem(MyItem.ItemIdType.Plate);
        }

    }

    void GetItem(MyItem.ItemIdType id)
    {
        // The inspector reference is used if set; otherwise the object named "ItemUI" is looked up
        // once and kept, and if neither exists the press is dropped without adding an item.
        if (ItemUI == null)
        {
            ItemUI = GameObject.Find("ItemUI");
            if (ItemUI == null)
            {
                return;
            }
        }
        if (GameController._instance.IsFirstItem == true)
        {
            ItemUI.SetActive(true);
        }
        GameController._instance.Itemlist_Add(new MyItem(id, true, false));
        ItemUIController._instance.OnAddNewItem();
    }
}
