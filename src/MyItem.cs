/// <summary>
/// Data record that ties an ItemIdType to two flags, IsHave and IsNeverHave, which the constructor
/// sets and which default to false.
/// </summary>
public class MyItem
{
    public enum ItemIdType
    {
        Plate,
        ElectricPen,
        PlanPaper,
        DirtyCloth,
        Key,
        CleanClothes,
        Necklace,
        PassWordPaper,
    }

    public bool IsHave;
    public bool IsNeverHave;
    public ItemIdType ItemId;

    public MyItem(ItemIdType id, bool state = false, bool NeverHave = false)
    {
        ItemId = id;
        IsHave = state;
        IsNeverHave = NeverHave;
    }
}
