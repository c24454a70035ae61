/*
 * Shows the bag as a grid of slot buttons built from itemModel.Items, each opening a description
 * panel, plus a dialog for selling several units. Init wires the fixed controls once. UpdateView
 * destroys every slot in itemUIList and rebuilds the grid through AddItemUI. A slot click creates
 * a new description panel and registers a per-frame callback with ScheduleMgr that hides the panel
 * on a tap outside it. Sell stores the item in sellItem and opens the dialog, whose slider and +/-
 * buttons share sellCount. OK removes those units, credits coins and redraws.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BagView : View<BagView> {
    /// <summary>
    /// Both models come from the controller in Init, which casts it to LevelController, so this
    /// view only works under that controller.
    /// </summary>
    private ItemModel itemModel;
    private UserModel userModel;

    private Button closeBtn;
    private Transform itemPanelTransform;

    private GameObject desPanel;
    private Text nameText;
    private Text desText;
    private GameObject sellPanel;
    private Button sellBtn;
    private Button useBtn;
    private Text priceText;

    private GameObject sellItemPanel;
    private Button sellCloseBtn;
    private Image itemImage;
    private Text itemSellCount;
    private Slider sellSlider;
    private Button subBtn;
    private Button addBtn;
    private Text itemTotalPriceText;
    private Button cancelBtn;
    private Button okBtn;

    /// <summary>
    /// Set by the description panel's Sell button. The slider, +/-, and OK handlers all read it, so
    /// they assume Sell has run first.
    /// </summary>
    private Item sellItem;
    /// <summary>
    /// Kept equal to the slider value and the count text. The button visibility rules hold it
    /// between 1 and sellItem.count.
    /// </summary>
    private int sellCount;
    /// <summary>
    /// Holds each slot GameObject AddItemUI creates, so the next UpdateView can destroy them all.
    /// </summary>
    private List<GameObject> itemUIList = new List<GameObject>();

    /// <summary>
    /// Children are found by fixed names. If a name is changed in the prefab, Find returns null and
    /// the GetComponent call that follows throws.
    /// </summary>
    protected override void Init() {
        this.itemModel = ((LevelController)controller).itemModel;
        this.userModel = ((LevelController)controller).userModel;

        // 父节点 //
        itemPanelTransform = mRootGO.transform.Find("Panel item");

        // 关闭按钮 //
        closeBtn = mRootGO.transform.Find("Button close").GetComponent<Button>();
        closeBtn.onClick.AddListener(() => {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            this.Hide();
        });

        sellItemPanel = mRootGO.transform.Find("Panel sell").gameObject;
        sellCloseBtn = sellItemPanel.transform.Find("Button close").GetComponent<Button>();
        itemImage = sellItemPanel.transform.Find("Image item").GetComponent<Image>();
        itemSellCount = sellItemPanel.transform.Find("Text count").GetComponent<Text>();
        sellSlider = sellItemPanel.transform.Find("Slider").GetComponent<Slider>();
        subBtn = sellItemPanel.transform.Find("Button sub").GetComponent<Button>();
        addBtn = sellItemPanel.transform.Find("Button add").GetComponent<Button>();
        itemTotalPriceText = sellItemPanel.transform.Find("Text price").GetComponent<Text>();
        cancelBtn = sellItemPanel.transform.Find("Button cancel").GetComponent<Button>();
        okBtn = sellItemPanel.transform.Find("Button ok").GetComponent<Button>();

        sellCloseBtn.onClick.AddListener(() => {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            sellItemPanel.SetActive(false);
        });

        // The value is truncated to an int. For example, with sellPrice 10, count 5 and the slider
        // at 3, the text shows 3, the price shows 30, and both +/- stay visible. Setting
        // sellSlider.value in the +/- handlers also fires this listener when the value changes.
        sellSlider.onValueChanged.AddListener((float value) => {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            this.sellCount = (int)value;
            itemSellCount.text = "" + sellCount;
            itemTotalPriceText.text = "" + sellItem.sellPrice * sellCount;

            // Minus shows only above 1 and plus only below the owned count, so with one unit owned
            // both stay hidden.
            subBtn.gameObject.SetActive(value > 1 && value <= sellItem.count);
            addBtn.gameObject.SetActive(value >= 1 && value < sellItem.count);
        });

        subBtn.onClick.AddListener(() => {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            // No lower bound is checked here. Going below 1 is prevented only by hiding subBtn
            // once sellCount reaches 1.
            this.sellCount--;
            itemSellCount.text = "" + sellCount;
            itemTotalPriceText.text = "" + sellItem.sellPrice * sellCount;
            sellSlider.value = sellCount;
            if (sellCount == 1) {
                subBtn.gameObject.SetActive(false);
            }
            if (sellCount < sellItem.count) {
                addBtn.gameObject.SetActive(true);
            }
        });
        addBtn.onClick.AddListener(() => {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            // No upper bound is checked here. Going past the owned count is prevented only by
            // hiding addBtn at sellItem.count.
            this.sellCount++;
            itemSellCount.text = "" + sellCount;
            itemTotalPriceText.text = "" + sellItem.sellPrice * sellCount;
            sellSlider.value = sellCount;
            if (sellCount > 1) {
                subBtn.gameObject.SetActive(true);
            }
            if (sellCount == sellItem.count) {
                addBtn.gameObject.SetActive(false);
            }
        });

        cancelBtn.onClick.AddListener(() => {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            sellItemPanel.SetActive(false);
        });
        okBtn.onClick.AddListener(() => {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            sellItemPanel.SetActive(false);
            // The units are removed before coins are added, and UpdateView then redraws the grid
            // with the reduced count. For example, 3 units at sellPrice 10 credit 30 coins.
            itemModel.RemoveItem(sellItem, sellCount);
            userModel.CoinCount += sellItem.sellPrice * sellCount;
            UpdateView();
        });
    }

    /// <summary>
    /// Rebuilds the whole grid from scratch, so it is called after any change to item counts.
    /// </summary>
    protected override void UpdateView()
    {
        //清空所有物品介绍ui
        for (int i = 0; i < itemUIList.Count; i++) {
            // Unity destroys these at the end of the frame, but the list is emptied at once, so
            // the rebuilt slots never mix with the old ones.
            GameObject.Destroy(itemUIList[i]);
        }
        itemUIList.Clear();

        //刷新
        for (int i = 0; i < itemModel.Items.Length; i++) {
            Item item = itemModel.Items[i];
            //draw itemModels recorded in itemModel.Items
            AddItemUI(item);
        }
    }

    /// <summary>
    /// Items with count 0 or less add nothing. Otherwise the do-while creates one slot per stack of
    /// up to maxCount. For example, count 25 with maxCount 10 gives slots showing 10, 10 and 5.
    /// </summary>
    private void AddItemUI(Item item) {
        //物品数量大于0
        if (item.count > 0) {
            int itemCount = item.count;
            do {
                GameObject go = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/backpack button item"));

                Texture2D tt = Resources.Load<Texture2D>(item.imagePath);
                // Builds a sprite covering the whole texture from Resources at item.imagePath,
                // with a centered pivot, then sizes the image to that texture.
                go.transform.Find("Image item").GetComponent<Image>().sprite = Sprite.Create(tt, new Rect(0, 0, tt.width, tt.height), Vector2.one / 2);
                go.transform.Find("Image item").GetComponent<Image>().SetNativeSize();

                go.transform.SetParent(itemPanelTransform, false);

                // This slot takes a full stack or whatever remains, and the loop continues until
                // itemCount reaches 0.
                int currentItemCount = itemCount > item.maxCount ? item.maxCount : itemCount;
                itemCount -= currentItemCount;
                go.GetComponentInChildren<Text>().text = "" + currentItemCount;

                // Each slot's handler captures its own item and go, so every stack of the same
                // item opens a panel for that item.
                go.GetComponent<Button>().onClick.AddListener(() => {
                    UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
                    // Only one description panel exists at a time; the previous one is destroyed
                    // before a new one is created.
                    if (desPanel != null) {
                        GameObject.Destroy(desPanel);
                    }
                    desPanel = UnityEngine.GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/backpack/Panel item des"));
                    desPanel.transform.SetParent(mRootGO.transform, false);

                    // These fields are reassigned for every new panel, so they always point into
                    // the newest one.
                    nameText = desPanel.transform.Find("Text name").GetComponent<Text>();
                    desText = desPanel.transform.Find("Panel des/Text item des").GetComponent<Text>();
                    sellPanel = desPanel.transform.Find("Panel sell").gameObject;
                    sellBtn = desPanel.transform.Find("Panel sell/Button sell").GetComponent<Button>();
                    useBtn = desPanel.transform.Find("Panel bottom/Button use").GetComponent<Button>();
                    priceText = desPanel.transform.Find("Panel sell/Text price").GetComponent<Text>();

                    nameText.text = item.name;
                    desText.text = item.describe;

                    // Declared before the lambdas so the Sell and Use handlers capture the
                    // variable itself. This lets them unregister the callback that is assigned
                    // further down.
                    System.Action cb = null;

                    sellPanel.SetActive(item.couldSell);
                    if (item.couldSell) {
                        priceText.text = "" + item.sellPrice;
                        // The listener is added to a newly created panel's button, so it is
                        // attached only once per panel.
                        sellBtn.onClick.AddListener(() => {
                            sellItem = item;
                            desPanel.SetActive(false);
                            UnitySingleton<ScheduleMgr>.Instance.RemoveUpdateEvent(cb);

                            sellItemPanel.SetActive(true);

                            // The dialog always opens at one unit, with minus hidden and plus
                            // hidden unless more than one unit is owned.
                            sellSlider.value = 1;
                            sellSlider.minValue = 1;
                            sellSlider.maxValue = sellItem.count;
                            subBtn.gameObject.SetActive(false);
                            addBtn.gameObject.SetActive(sellItem.count <= 1 ? false : true);
                            itemTotalPriceText.text = "" + sellItem.sellPrice;
                            itemSellCount.text = "" + 1;
                            sellCount = 1;
                            // Reuses the clicked slot's sprite, so the dialog shows the same
                            // picture.
                            sellItemPanel.transform.Find("Image item").GetComponent<Image>().sprite = go.transform.Find("Image item").GetComponent<Image>().sprite;
                            sellItemPanel.transform.Find("Image item").GetComponent<Image>().SetNativeSize();
                        });
                    }

                    // Hides the use button's whole parent row for items that cannot be used.
                    useBtn.transform.parent.gameObject.SetActive(item.couldUse);
                    if (item.couldUse) {
                        useBtn.onClick.AddListener(() => {
                            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
                            // UpdateView destroys this slot's go, but desPanel is parented to
                            // mRootGO and survives until it is hidden here.
                            UseItem(item);
                            UpdateView();
                            desPanel.SetActive(false);
                            UnitySingleton<ScheduleMgr>.Instance.RemoveUpdateEvent(cb);
                        });
                    }

                    //展示 游戏物品 信息
                    desPanel.SetActive(true);
                    // The panel starts at the slot with a top-left pivot, so it extends right and
                    // down. For example, with pos.x 900, width 300 and Screen.width 1280, 1200 is
                    // greater than 1080, so the pivot flips to the right edge. Going below the
                    // screen bottom moves the pivot to the bottom edge.
                    desPanel.transform.position = go.transform.position;
                    desPanel.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
                    Vector2 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, desPanel.transform.position);
                    Vector2 size = this.GetPreferredSize(desPanel);
                    if (pos.x + size.x > Screen.width - 200) {
                        desPanel.GetComponent<RectTransform>().pivot = new Vector2(1, desPanel.GetComponent<RectTransform>().pivot.y);
                    }
                    if (pos.y - size.y < 0) {
                        desPanel.GetComponent<RectTransform>().pivot = new Vector2(desPanel.GetComponent<RectTransform>().pivot.x, 0);
                    }

                    //query screen tap
                    cb = () => {
                        if (Input.GetMouseButtonDown(0)) {
                            if (GameObject.Find("Canvas").GetComponent<GraphicRaycaster>().enabled) {
                                // Reads the first touch's fingerId, or the mouse pointer (-1)
                                // when no touch is active.
                                if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1)) {
                                    RectTransform rect = desPanel.GetComponent<RectTransform>();
                                    if (!RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition, Camera.main)) {
                                        desPanel.SetActive(false);
                                        GameObject.Find("Canvas").GetComponent<GraphicRaycaster>().enabled = false;
                                    }
                                }
                            }
                        } else if (Input.GetMouseButtonUp(0)) {
                            if (!GameObject.Find("Canvas").GetComponent<GraphicRaycaster>().enabled) {
                                UnitySingleton<ScheduleMgr>.Instance.RemoveUpdateEvent(cb);
                                GameObject.Find("Canvas").GetComponent<GraphicRaycaster>().enabled = true;
                            }
                        }

                    };
                    // Registered on every slot click; the callback is removed by Sell, by Use, or
                    // by itself after an outside tap.
                    UnitySingleton<ScheduleMgr>.Instance.AddUpdateEvent(cb);
                });
                itemUIList.Add(go);
            } while (itemCount > 0);
        }
    }

    /// <summary>
    /// Forces an immediate layout rebuild so the new name and description text are measured this
    /// frame. The object must have a ContentSizeFitter.
    /// </summary>
    public Vector2 GetPreferredSize(GameObject obj) {
        LayoutRebuilder.ForceRebuildLayoutImmediate(obj.GetComponent<RectTransform>());

        return new Vector2(
            this.HandleSelfFittingAlongAxis(0, obj),
            this.HandleSelfFittingAlongAxis(1, obj)
        );
    }

    /// <summary>
    /// Axis 0 is horizontal and 1 is vertical. MinSize fitting returns the minimum size; every
    /// other mode, including Unconstrained, returns the preferred size.
    /// </summary>
    private float HandleSelfFittingAlongAxis(int axis, GameObject obj) {
        ContentSizeFitter.FitMode fitting = axis == 0 ? obj.GetComponent<ContentSizeFitter>().horizontalFit : obj.GetComponent<ContentSizeFitter>().verticalFit;

        if (fitting == ContentSizeFitter.FitMode.MinSize) {
            return LayoutUtility.GetMinSize(obj.GetComponent<RectTransform>(), axis);
        } else {
            return LayoutUtility.GetPreferredSize(obj.GetComponent<RectTransform>(), axis);
        }
    }

    /// <summary>
    /// Only ids 1, 2 and 3 do anything, restoring 1, 5 or 10 energy. Energy is added only if a unit
    /// was actually consumed. When energy is already full, a toast is shown and no item is used.
    /// </summary>
    private void UseItem(Item item) {
        if (item.id == 1 || item.id == 2 || item.id == 3) {
            if (userModel.CurrentEnergy < userModel.TotalEnergy) {
                if (itemModel.UseItem(item) == true) {
                    var add = item.id == 1 ? 1 : item.id == 2 ? 5 : 10;
                    userModel.CurrentEnergy += add;
                }
            } else {
                Toast.Show("Prefabs/Image energy full toast", 1.167f);
            }
        }
    }
}
