/*
 * Controls the level-choose scene. Init loads the level and item models from JSON, builds the user
 * model, and registers message handlers. The three return messages all reload the choose scene.
 * After the scene loads, InitScene creates every view of that scene, shows only the main panel and
 * the level grid, and then starts the background music. The popup views are created hidden, and
 * buttons or messages show them later.
 */
using RalsaLio;
using System.Collections;
using UnityEngine;

public class LevelController : Controller
{
    // model
    public LevelModel levelModel;
    public ItemModel itemModel;
    public UserModel userModel;

    // view
    public LevelView levelView;
    public LevelMainView levelMainView;
    public LackEnergyView lackEnergyView;
    public ShopView shopView;
    public BagView bagView;
    public SettingView settingView;
    public WatchRewardAdView watchRewardAdView;

    protected override void Init()
    {
        // 初始化model
        levelModel = RalsaLio.JsonModel.CreateJsonModel<LevelModel>("Model/model_level");
        itemModel = RalsaLio.JsonModel.CreateJsonModel<ItemModel>("Model/model_item");
        userModel = new UserModel();
        userModel.Init();

        AddMessageHandler("ENTER_LEVEL_CHOOSE_SCENE", (objs) =>
        {
            LoadLevelScene();
        });
        AddMessageHandler("PASS_AND_RETURN_LEVEL_CHOOSE", (objs) =>
        {
            LoadLevelScene();
        });
        AddMessageHandler("NOT_PASS_AND_RETURN_LEVEL_CHOOSE", (objs) =>
        {
            LoadLevelScene();
        });
        AddMessageHandler("LACK_OF_ENERGY", (objs) =>
        {
            // lackEnergyView exists only after InitScene has run, so this message is handled once
            // the choose scene has loaded.
            lackEnergyView.Show();
        });
        AddMessageHandler("ENTER_PLAY_SCENE", (objs) =>
        {
            // Entering a level costs 5 energy. The senders check for at least 5 before sending, so
            // energy does not go below 0 here.
            userModel.CurrentEnergy -= 5;
        });
    }

    // 进入选关界面
    private void LoadLevelScene()
    {
        // The banner and view setup run in the load callback, so they touch the new scene and not
        // the one being unloaded.
        UnitySingleton<SceneMgr>.Instance.LoadScene(SCENE.Choose, () =>
        {
            Singleton<AdsMgr>.Instance.ShowBanner();
            UnitySingleton<CoroutineInstance>.Instance.StartMyCoroutine(InitScene());
        });
    }

    private IEnumerator InitScene()
    {
        // 初始化所有的view
        levelMainView = View<LevelMainView>.AsyncCreate(this, "Prefabs/LevelChoose/Panel Main");
        levelMainView.Show();

        levelView = View<LevelView>.AsyncCreate(this, "Prefabs/LevelChoose/GameObject_Level");
        levelView.Show();

        lackEnergyView = View<LackEnergyView>.AsyncCreate(this, "Prefabs/Game/Panel fill energy");

        shopView = View<ShopView>.AsyncCreate(this, "Prefabs/LevelChoose/Panel Shop");
        bagView = View<BagView>.AsyncCreate(this, "Prefabs/LevelChoose/Panel Backpack");
        settingView = View<SettingView>.AsyncCreate(this, "Prefabs/LevelChoose/Panel setting");
        watchRewardAdView = View<WatchRewardAdView>.AsyncCreate(this, "Prefabs/LevelChoose/Panel reward ad");

        // Waits one frame after creating the views before starting the BGM.
        yield return null;

        UnitySingleton<AudioManager>.Instance.PlayBGM("Sound/bgm");
    }
}
