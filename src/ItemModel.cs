/*
 * Indexes the item list by id and saves each item's count to PlayerPrefs under "bag_item_" plus
 * the id every time it changes.
 */
using System.Collections.Generic;
using LitJson;
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class ItemModel : JsonModel {
    public Item[] Items;
    private Dictionary<int, Item> map = new Dictionary<int, Item>();

    public const int STEP_BACK_ID = 4;
    public const int VER_ELIMINATION_ID = 5;
    public const int HOR_ELIMINATION_ID = 6;
    public const int HAMMER_ID = 7;
    public const int MAGIC_ID = 8;
    public const int REFLASH_ID = 9;

    /// <summary>
    /// Must run before GetItem or UseItem(id). Only a count of 0 in the list is replaced by the
    /// saved value. A duplicate id makes Dictionary.Add throw.
    /// </summary>
    public override void Init() {
        base.Init();
        for (int i = 0; i < Items.Length; i++) {
            Item item = Items[i];

            if (item.count == 0) {
                item.count = PlayerPrefs.GetInt("bag_item_" + item.id, 0);
            }
            map.Add(item.id, item);
        }
    }

    public Item GetItem(int id) {
        // An id missing from Items throws KeyNotFoundException.
        return map[id];
    }

    public bool UseItem(int id) {
        Item item = map[id];
        if (item.count > 0) {
            item.count--;
            PlayerPrefs.SetInt("bag_item_" + item.id, item.count);
            return true;
        }
        return false;
    }

    // 由页面调用
    public bool UseItem(Item item) {
        if (item.count > 0) {
            item.count--;
            PlayerPrefs.SetInt("bag_item_" + item.id, item.count);
            return true;
        }
        return false;
    }

    public void AddItem(Item item, int count) {
        item.count += count;
        PlayerPrefs.SetInt("bag_item_" + item.id, item.count);
    }

    /// <summary>
    /// Subtracts without a floor. BagView's sell dialog keeps count between 1 and the owned amount.
    /// </summary>
    public void RemoveItem(Item item, int count) {
        item.count -= count;
        PlayerPrefs.SetInt("bag_item_" + item.id, item.count);
    }

}
