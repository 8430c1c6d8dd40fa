/*
 * Maps item ids to display names by linear search, returning the first match or null; GetItemNames
 * keeps the order and length of the ids it is given.
 */
using UnityEngine;

public class ItemList : MonoBehaviour
{
    public GameItem[] itemList;

    public string GetItemName(GameItem.ItemId id)
    {
        foreach (var item in itemList)
        {
            if (item.itemId == id)
            {
                return item.itemName;
            }
        }
        return null;
    }

    public string[] GetItemNames(GameItem.ItemId[] ids)
    {
        int count = ids.Length;
        string[] names = new string[count];
        for (int i = 0; i < count; i++)
        {
            names[i] = GetItemName(ids[i]);
        }
        return names;
    }
}
