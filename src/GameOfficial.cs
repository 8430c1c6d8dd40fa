/*
 * Runs the quest giver's side of the hunt, driven by the EnterDialog and ExitDialog quest events.
 * The first dialog picks distinct random quest items, has TileToItems scatter the item prefabs,
 * puts a flare over each placed quest item and shows the list. Leaving that first dialog starts
 * the quest timer. Later dialogs check the inventory: items outside the quest are removed and
 * destroyed, the easter-egg item leads to a timer adjustment, and holding every quest item ends
 * the quest. questItems, flares and the placed locations share indices, so flare i belongs to
 * quest item i.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameOfficial : MonoBehaviour
{

    public Animator animator;
    public int questItemsNeeded = 4;
    public bool questIssued = false;
    public bool questComplete = false;
    public ItemFlare[] flares;
    public AudioSource go;
    public GameItem.ItemId easterEgg;

    /// <summary>
    /// Sized from questItemsNeeded in Awake, so later changes to questItemsNeeded do not resize it.
    /// flares needs at least this many entries.
    /// </summary>
    private GameItem.ItemId[] questItems;
    private GameManager gameManager;
    private TileToItems itemsGrid;
    private bool foundEasterEgg;

    private void Awake()
    {
        questItems = new GameItem.ItemId[questItemsNeeded];
        // Find returns null when no object has this name, and the chained GetComponent then
        // throws.
        itemsGrid = GameObject.Find("Items Grid").GetComponent<TileToItems>();
    }

    private void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        EventManager.instance.questEvents.Subscribe("EnterDialog", OnDialogEnter);
        EventManager.instance.questEvents.Subscribe("ExitDialog", OnDialogExit);
        EventManager.instance.gameItemEvents.Subscribe("AddedToInventory", StopFlareOnPickup);
    }

    /// <summary>
    /// Stops the flare at each index whose quest id matches the picked-up item. Items that are not
    /// in the quest match nothing and change nothing.
    /// </summary>
    private void StopFlareOnPickup(GameItem item)
    {
        for (int i = 0; i < questItems.Length; ++i)
        {
            if (item.itemId == questItems[i])
            {
                flares[i].StopFlares();
            }
        }
    }

    /// <summary>
    /// locations[i] stays zero when quest item i was not placed, so that flare stays off. Placed
    /// flares sit at height 1 over the item's x and z.
    /// </summary>
    private void PlaceFlares(Vector3[] locations)
    {
        for (int i = 0; i < locations.Length; ++i)
        {
            if (locations[i] != Vector3.zero)
            {
                flares[i].transform.position = new Vector3(locations[i].x, 1f, locations[i].z);
                flares[i].StartFlares();
            }
        }
    }

    private void OnDialogEnter(int flags)
    {
        Vector3[] locations;
        if (!questIssued)
        {
            PickQuestItems();
            locations = itemsGrid.PlaceItems(questItems);
            PlaceFlares(locations);
            UI_Manager.instance.dialogDisplay.NewQuest(itemsGrid.itemList.GetItemNames(questItems));
        }
        else
        {
            // needItems starts as a copy of the quest, and each held quest item removes its id, so
            // whatever remains is still missing. A second copy of an item finds nothing left to
            // remove.
            var needItems = new List<GameItem.ItemId>();
            for (int i = 0; i < questItems.Length; ++i)
            {
                needItems.Add(questItems[i]);
            }
            var inventory = new List<GameItem>();
            for (int i = 0; i < GameManager.instance.inventoryItems.Length; ++i)
            {
                inventory.Add(GameManager.instance.inventoryItems[i]);
            }
            foreach (var item in inventory)
            {
                if (item != null)
                {
                    bool found = false;
                    for (int i = 0; i < questItems.Length; ++i)
                    {
                        GameItem.ItemId id = questItems[i];
                        if (item.itemId == id)
                        {
                            needItems.Remove(id);
                            found = true;
                        }
                    }
                    // Held items that match no quest id are taken out and destroyed. The easter
                    // egg is detected here because PickQuestItems never puts it in the quest.
                    if (!found)
                    {
                        // remove extra items from user inventory
                        EventManager.instance.gameItemEvents.Trigger("RemoveFromInventory", item);
                        Destroy(item.gameObject);
                        if (item.itemId == easterEgg)
                        {
                            foundEasterEgg = true;
                        }
                    }
                }
            }
            if (needItems.Count == 0)
            {
                questComplete = true;
            }
            // Victory wins over the easter egg: when both happen in one dialog, only Victory shows
            // and foundEasterEgg stays set. OnDialogExit then does nothing because questComplete
            // is true.
            if (questComplete)
            {
                UI_Manager.instance.dialogDisplay.Victory();
                animator.SetInteger("State", 3);
                EventManager.instance.questEvents.Trigger("EndQuestTimer", 0);
            }
            else if (foundEasterEgg)
            {
                UI_Manager.instance.dialogDisplay.EasterEgg();
                animator.SetInteger("State", 0);
                // Sends 30 with AdjustQuestTimer. OnDialogExit later sends RestartQuestTimer and
                // clears the flag.
                EventManager.instance.questEvents.Trigger("AdjustQuestTimer", 30);
            }
            else 
            {
                UI_Manager.instance.dialogDisplay.MissingItems(itemsGrid.itemList.GetItemNames(needItems.ToArray()));
                animator.SetInteger("State", 2);
            }
        }
    }

    /// <summary>
    /// Does nothing once the quest is complete. The exit after the first dialog sends
    /// StartQuestTimer and marks the quest as issued, so the next EnterDialog takes the checking
    /// branch.
    /// </summary>
    private void OnDialogExit(int flags)
    {
        if (!questComplete)
        {
            if (!questIssued)
            {
                EventManager.instance.questEvents.Trigger("StartQuestTimer", 0);
                questIssued = true;
                go.Play();
            }
            if (foundEasterEgg)
            {
                EventManager.instance.questEvents.Trigger("RestartQuestTimer", 0);
                foundEasterEgg = false;
            }
            animator.SetInteger("State", 1);
        }
    }

    /// <summary>
    /// Draws questItemsNeeded ids at random without replacement from the item list. A chosen id is
    /// removed so it cannot repeat, while a drawn easter egg stays in the list and the draw is
    /// repeated.
    /// </summary>
    private void PickQuestItems()
    {
        List<int> itemList = new List<int>(itemsGrid.itemList.itemList.Length);
        foreach (var item in itemsGrid.itemList.itemList)
        {
            itemList.Add((int)item.itemId);
        }
        for (int i = 0; i < questItemsNeeded; ++i)
        {
            bool redo = true;
            while (redo)
            {
                int rand = Random.Range(0, itemList.Count);
                var result = (GameItem.ItemId)itemList[rand];
                redo = result == easterEgg;
                if (!redo)
                {
                    questItems[i] = result;
                    itemList.RemoveAt(rand);
                }
            }
        }
    }
}
