/*
 * Plain data holder for one bag item's settings, prices and owned count, shared by ItemModel and
 * BagView.
 */
using LitJson;
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class Item {
    public int id;
    public string name;
    public bool couldSell;
    public bool couldUse;

    public int buyPrice;
    public int sellPrice;
    public string describe; // 背包道具的主体信息
    public string warningDescribe;

    public int count;
    public int maxCount; // 一个背包位置最大能装 //
    public string imagePath;
}
