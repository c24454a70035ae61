using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel for buying one booster with coins, opened when a booster with none owned is chosen.
/// </summary>
public class BuyItemView : View<BuyItemView>
{
    private ItemModel itemModel;
    private UserModel userModel;
    private Item item;

    protected override void Init()
    {
        itemModel = (ItemModel)Model.GetModel(typeof(ItemModel));
        userModel = (UserModel)Model.GetModel(typeof(UserModel));

        mRootGO.transform.Find("Button close").GetComponent<Button>().onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            Hide();
        });
        mRootGO.transform.Find("Button buy").GetComponent<Button>().onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            BuyItem();
        });
    }

    public void ShowByItem(Item item)
    {
        this.item = item;
        Show();
    }

    // Show runs this before the panel appears, so it always shows the item just chosen.
    protected override void UpdateView()
    {
        mRootGO.transform.Find("Text name").GetComponent<Text>().text = item.name;
        mRootGO.transform.Find("Text des").GetComponent<Text>().text = item.describe;
        mRootGO.transform.Find("Text price").GetComponent<Text>().text = string.Empty + item.buyPrice;
        Texture2D texture2D = Resources.Load<Texture2D>(item.imagePath);
        Image image = mRootGO.transform.Find("Image item").GetComponent<Image>();
        image.sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), Vector2.one * 0.5f);
        image.SetNativeSize();
    }

    // 购买一个道具
    private void BuyItem()
    {
        // With too few coins nothing changes and the panel stays open.
        if (item.buyPrice <= userModel.CoinCount)
        {
            userModel.CoinCount -= item.buyPrice;
            itemModel.AddItem(item, 1);
            SendMessage("REFLASH_PROP");
            Hide();
        }
        else
        {
            Toast.Show("You not have enough coin!");
        }
    }
}
