/*
 * Shows the energy bar and the coin count on the level-choose screen, and opens the shop, bag,
 * settings and reward-ad panels. Those panels belong to LevelController, so this view must be
 * created after them or after the controller holds them. BindData connects userModel to this view
 * through a binding resource. The two _DataBind methods then refresh the text and bar when energy
 * or coins change.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class LevelMainView : View<LevelMainView>
{
    private UserModel userModel;

    private Text energyText;
    private WidthSlider energySlider;
    private Button energyAddButton;

    private Button shopBtn;
    private Button backpackBtn;
    private Text coinText;
    private Button settingBtn;
    private Button addEnergyBtn;

    protected override void Init()
    {
        // The same UserModel instance the controller owns, so energy spent on entering a level
        // shows up here.
        userModel = ((LevelController)controller).userModel;
        energyText = mRootGO.transform.Find("Panel energy/Text").GetComponent<Text>();
        energySlider = mRootGO.transform.Find("Panel energy/Image process bar").GetComponent<WidthSlider>();
        shopBtn = mRootGO.transform.Find("Button Shop").GetComponent<Button>();
        shopBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            ((LevelController)controller).shopView.Show();
        });
        coinText = mRootGO.transform.Find("Image coin bg/Text").GetComponent<Text>();
        backpackBtn = mRootGO.transform.Find("Button Backpack").GetComponent<Button>();
        backpackBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            ((LevelController)controller).bagView.Show();
        });
        settingBtn = mRootGO.transform.Find("Button setting").GetComponent<Button>();
        settingBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            ((LevelController)controller).settingView.Show();
        });
        addEnergyBtn = mRootGO.transform.Find("Panel energy/Button add").GetComponent<Button>();
        addEnergyBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            ((LevelController)controller).watchRewardAdView.Show();
        });

        // Called after all the UI references are found, since the bound handlers write to
        // energyText, energySlider and coinText.
        BindData(userModel, "DataBind/LevelMainView_DataBind");
    }

    public void OnCurrentEnergy_DataBind(int energy)
    {
        // 在这里试试类似MVC框架的view层按钮监听model数据更新事件
        energyText.text = userModel.CurrentEnergy + "/" + userModel.TotalEnergy;
        // The total is set before the current value, so the slider has the right scale when the
        // fill is applied.
        energySlider.TotalCount = userModel.TotalEnergy;
        energySlider.CurrentCount = userModel.CurrentEnergy;
    }

    public void OnCoinCount_DataBind(int coin)
    {
        // Unlike the energy handler, this uses the value it is given and does not read from the
        // model.
        coinText.text = string.Empty + coin;
    }
}
