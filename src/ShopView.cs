/*
 * The shop panel. Init makes one button for each sellable item, three to a row panel, and wires
 * the quantity, buy and close controls. SelectItem marks one item and starts its quantity at 1.
 * The add and subtract buttons change buyCount and RefreshView shows the total price. BuyItem
 * spends coins through UserModel and adds the items through ItemModel. UpdateView clears the
 * selection and the count.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class ShopView : View<ShopView>
{
    private ItemModel itemModel;
    private UserModel userModel;
    private Button closeBtn;
    private Text itemName;
    private Text itemDes;

    private Button addBtn;
    private Button removeBtn;
    private Text textCount;
    private Button buyButton;
    private Text coinCount;

    private Item selectedItem;
    private GameObject selectedGO;
    /// <summary>
    /// The amount to buy of the selected item, kept between 0 and 99 by the add and subtract
    /// buttons.
    /// </summary>
    private int buyCount;

    protected override void Init()
    {
        itemModel = ((LevelController)controller).itemModel;
        userModel = ((LevelController)controller).userModel;
        int index = 0;
        // index counts only sellable items, so unsold items leave no gap. The fourth sellable item
        // goes in "Panel item 1".
        for (int i = 0; i < itemModel.Items.Length; i++)
        {
            Item item = itemModel.Items[i];
            if (item.couldSell)
            {
                GameObject go = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/Button_Item"));
                Texture2D texture2D = Resources.Load<Texture2D>(item.imagePath);
                go.transform.Find("Image item").GetComponent<Image>().sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), Vector2.one * 0.5f);
                go.transform.Find("Image item").GetComponent<Image>().SetNativeSize();
                go.transform.SetParent(mRootGO.transform.Find("Panel/Panel item " + index / 3), false);
                go.GetComponentInChildren<Text>().text = string.Empty + item.buyPrice;
                // item and go are declared inside the loop, so each button's handler keeps its own
                // item.
                go.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
                    SelectItem(item, go);
                });
                index++;
            }
        }

        closeBtn = mRootGO.transform.Find("Button_Close").GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            Hide();
        });
        itemName = mRootGO.transform.Find("Text_Name").GetComponent<Text>();
        itemDes = mRootGO.transform.Find("Text_Des").GetComponent<Text>();
        textCount = mRootGO.transform.Find("Text_Buy_Count").GetComponent<Text>();
        addBtn = mRootGO.transform.Find("Button_Add").GetComponent<Button>();
        addBtn.onClick.AddListener(() =>
        {
            // Without a selection the quantity buttons do nothing, and RefreshView is never called
            // with a null selectedItem.
            if (selectedItem != null)
            {
                UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
                buyCount = buyCount < 99 ? buyCount + 1 : buyCount;
                RefreshView();
            }
        });
        removeBtn = mRootGO.transform.Find("Button_Sub").GetComponent<Button>();
        removeBtn.onClick.AddListener(() =>
        {
            if (selectedItem != null)
            {
                UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
                buyCount = buyCount > 0 ? buyCount - 1 : buyCount;
                RefreshView();
            }
        });
        buyButton = mRootGO.transform.Find("Button_Buy").GetComponent<Button>();
        buyButton.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            BuyItem();
        });
        coinCount = mRootGO.transform.Find("Text_Price").GetComponent<Text>();

        // Called from Init so the shop starts with nothing selected and a zero total.
        UpdateView();
    }


    // 刷新不动态的View,即第一次加载的时候的
    protected override void UpdateView()
    {
        itemName.gameObject.SetActive(false);
        itemDes.gameObject.SetActive(false);
        // Clears the highlight before dropping the reference, otherwise the old item would stay
        // marked.
        if (selectedItem != null)
        {
            selectedItem = null;
            selectedGO.transform.Find("Image selected").gameObject.SetActive(false);
        }
        
        buyCount = 0;
        textCount.text = string.Empty + buyCount;
        coinCount.text = "0";
    }


    // 刷新动态的View,即玩点击一些按钮会动态的
    private void RefreshView()
    {
        textCount.text = string.Empty + buyCount;
        // Example: price 20 and quantity 3 give 60. It is yellow if the player has at least 60
        // coins and dark red otherwise.
        int coin = selectedItem.buyPrice * buyCount;
        coinCount.text = string.Empty + coin;

        if (coin <= userModel.CoinCount)
        {
            coinCount.color = Color.yellow;
        }
        else
        {
            coinCount.color = new Color(0.49803922f, 0.019607844f, 0.007843138f);
        }
    }


    // 购买物品
    private void BuyItem()
    {
        // A quantity of 0 does nothing, even with an item selected.
        if (selectedItem != null && buyCount > 0)
        {
            int coin = selectedItem.buyPrice * buyCount;
            if (coin <= userModel.CoinCount)
            {
                // Setting CoinCount saves it and notifies its listeners, which updates the coin
                // text on the main panel.
                userModel.CoinCount -= coin;
                itemModel.AddItem(selectedItem, buyCount);
                textCount.text = "0";
                coinCount.text = "0";
                // After a purchase the item stays selected but the quantity is 0, so the next buy
                // needs a new count first.
                buyCount = 0;
            }
            else
            {
                Toast.Show("You not have enough coin!");
            }
        }
    }

    // 点击选择指定物品
    void SelectItem(Item item, GameObject go)
    {
        // Only one item is highlighted at a time; the previous one is turned off first.
        if (selectedItem != null)
        {
            selectedGO.transform.Find("Image selected").gameObject.SetActive(false);
        }
        selectedGO = go;
        selectedGO.transform.Find("Image selected").gameObject.SetActive(true);
        itemName.gameObject.SetActive(true);
        itemDes.gameObject.SetActive(true);
        selectedItem = item;
        buyCount = 1;
        itemName.text = item.name;
        itemDes.text = item.describe;
        RefreshView();
    }
}
