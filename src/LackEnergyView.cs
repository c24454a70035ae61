/*
 * Shows the player's energy and lets them refill it with three sizes of energy bottle. Init gets
 * the models and wires the buttons. UpdateView redraws the energy bar, the bottle counts and which
 * buttons can be used. Each bottle action changes ItemModel and UserModel first and then calls
 * UpdateView. The start button sends the same message that level selection uses to enter play, and
 * the close button can send the player back to level selection.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LackEnergyView : View<LackEnergyView>
{
    private ItemModel itemModel;
    private UserModel userModel;
    public Button closeBtn;
    public Button fillBtn;
    public Button startBtn;
    public Button smallBtn;
    public Button middleBtn;
    public Button largeBtn;
    private WidthSlider widthSlider;
    private Text energyText;
    private Text tipText;

    protected override void Init()
    {
        // The models come from the shared Model registry instead of through the controller, so
        // this view works whichever controller creates it.
        itemModel = (ItemModel)Model.GetModel(typeof(ItemModel));
        userModel = (UserModel)Model.GetModel(typeof(UserModel));

        closeBtn = mRootGO.transform.Find("Button close").GetComponent<Button>();
        fillBtn = mRootGO.transform.Find("Button fill up").GetComponent<Button>();
        startBtn = mRootGO.transform.Find("Button start").GetComponent<Button>();
        smallBtn = mRootGO.transform.Find("Panel/Button small").GetComponent<Button>();
        middleBtn = mRootGO.transform.Find("Panel/Button middle").GetComponent<Button>();
        largeBtn = mRootGO.transform.Find("Panel/Button big").GetComponent<Button>();

        widthSlider = mRootGO.transform.Find("Image process bar").GetComponent<WidthSlider>();
        energyText = mRootGO.transform.Find("Text energy count").GetComponent<Text>();
        tipText = mRootGO.transform.Find("Text time").GetComponent<Text>();

        closeBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            Hide();
            // Only when the popup was opened from inside the game scene does closing it also leave
            // the level; on the choose scene it just hides.
            if (SceneManager.GetActiveScene().name == SCENE.Game)
            {
                Singleton<MessageManager>.Instance.SendMessage("NOT_PASS_AND_RETURN_LEVEL_CHOOSE");
            }
        });
        fillBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            FillUpEnergy();
        });
        startBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            // LevelController's handler for this message takes 5 energy, which is why UpdateView
            // only shows this button at 5 or more.
            Singleton<MessageManager>.Instance.SendMessage("ENTER_PLAY_SCENE", LevelModel.CurrentLevel);
        });
        smallBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            UseEnergyBottle(1);
        });
        middleBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            UseEnergyBottle(2);
        });
        largeBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            UseEnergyBottle(3);
        });
    }

    protected override void UpdateView()
    {
        energyText.text = userModel.CurrentEnergy + "/" + userModel.TotalEnergy;
        widthSlider.TotalCount = userModel.TotalEnergy;
        widthSlider.CurrentCount = userModel.CurrentEnergy;

        // The threshold of 5 matches the cost of entering a level, so energy 4 hides the button
        // and 5 shows it.
        startBtn.gameObject.SetActive(!(userModel.CurrentEnergy < 5));

        // Item ids 1, 2 and 3 are the small, middle and large bottles; SetEnergyUI maps each id to
        // its button.
        for (int id = 1; id <= 3; id++)
        {
            Item item = itemModel.GetItem(id);
            SetEnergyUI(item);
        }

        Item small = itemModel.GetItem(1);
        Item middle = itemModel.GetItem(2);
        Item large = itemModel.GetItem(3);

        // Fill-up is disabled when there is nothing to spend or energy is already at or above the
        // total, for example 30/30.
        if (small.count + middle.count + large.count == 0 || userModel.CurrentEnergy >= userModel.TotalEnergy)
        {
            fillBtn.interactable = false;
        }
        else
        {
            fillBtn.interactable = true;
        }
    }

    // 设置item对应能量按钮UI
    private void SetEnergyUI(Item item)
    {
        // Any id other than 1 or 2 falls through to the large button.
        Button button = item.id == 1 ? smallBtn : item.id == 2 ? middleBtn : largeBtn;
        // A bottle with no stock gets a disabled button and its count badge is hidden, so no stale
        // number stays visible.
        if (item.count > 0)
        {
            button.interactable = true;
            GameObject image = button.transform.Find("Image").gameObject;
            image.SetActive(true);
            Text text = image.GetComponentInChildren<Text>();
            text.text = string.Empty + item.count;
        }
        else
        {
            button.interactable = false;
            GameObject image = button.transform.Find("Image").gameObject;
            image.SetActive(false);
        }
    }

    // 一键填充能量
    private void FillUpEnergy()
    {
        // Bottles are spent smallest first and one at a time, stopping once energy reaches the
        // total. The last bottle can overshoot it: at 25/30 with no small bottles and one large,
        // energy ends at 35.
        for (int id = 1; id <= 3; id++)
        {
            while (itemModel.UseItem(id))
            {
                int addEnergy = id == 1 ? 1 : id == 2 ? 5 : 10;
                userModel.CurrentEnergy += addEnergy;
                if (userModel.CurrentEnergy >= userModel.TotalEnergy)
                {
                    break;
                }
            }
            // Stops the outer loop too, so larger bottles are not touched once full.
            if (userModel.CurrentEnergy >= userModel.TotalEnergy)
            {
                break;
            }
        }
        UpdateView();
    }

    // 使用指定id的能量瓶
    private void UseEnergyBottle(int id)
    {
        // Using a bottle is refused only when already full; below full a large bottle still adds
        // 10 even if that passes the total.
        if (userModel.CurrentEnergy < userModel.TotalEnergy)
        {
            // UseItem returning false means the bottle is not spent, and the view is left
            // unchanged.
            if (itemModel.UseItem(id))
            {
                int addEnergy = id == 1 ? 1 : id == 2 ? 5 : 10;
                userModel.CurrentEnergy += addEnergy;
                UpdateView();
            }
        }
        else
        {
            Toast.Show("You're full of energy. You can't use the energy bottle now.");
        }
    }
}
