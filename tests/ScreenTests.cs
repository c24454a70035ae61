/*
 * Drives the game through its screens as a player does: clicking, waiting and stepping frames
 * through Play and EngineHost, then checking texts, panel visibility, PlayerPrefs and models.
 * Saved values are set in Play.Start's callback so they exist before the Main scene reads them. A
 * persistence test uses Play.Restart, which starts again on the same folder, whereas each
 * Play.Start gets a new, empty one. Expected costs come straight from the asserts: entering a
 * level takes 5 energy, and a middle bottle costs 40 coins.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    private const string Shop = "Canvas/Panel Shop(Clone)/", Bag = "Canvas/Panel Backpack(Clone)/", Fill = "Canvas/Panel fill energy(Clone)";
    /// <summary>
    /// Both panels share a name: the in-level pause panel lives under Canvas3 and the main screen's
    /// settings under Canvas.
    /// </summary>
    private const string Pause = "Canvas3/Panel setting(Clone)", Set = "Canvas/Panel setting(Clone)";

    private static void Prefs(params object[] kv)
    {
        // Arguments alternate key and int value; any other value type makes the cast throw.
        for (int i = 0; i < kv.Length; i += 2)
        {
            PlayerPrefs.SetInt((string)kv[i], (int)kv[i + 1]);
        }
    }

    /// <summary>
    /// Reads the object's own active flag, not whether its parents are active too.
    /// </summary>
    private static bool On(string path) { return Play.Find(path).activeSelf; }

    private static string Toast() { return Play.Find("Canvas top/Image toast(Clone)").GetComponentInChildren<Text>().text; }

    /// <summary>
    /// The audio switches are read from the manager itself, next to the PlayerPrefs keys it writes.
    /// </summary>
    private static AudioManager Audio { get { return UnitySingleton<AudioManager>.Instance; } }

    [Fact]
    public void LevelScreenShowsBindsStarsNewMarkerLocksAndPages()
    {
        Play.Start(() =>
        {
            for (int i = 1; i <= 10; i++)
            {
                // Levels 1 to 10 are passed, so the level screen opens on the page that starts at
                // level 11.
                PlayerPrefs.SetInt("isPass_" + i, 1);
            }
            Prefs("starCount_1", 3, "starCount_2", 1, "coinCount", 123);
        });
        Assert.Equal("30/30", Play.Text(Play.Main + "Panel energy/Text"));
        Assert.Equal("123", Play.Text(Play.Main + "Image coin bg/Text"));
        Assert.Equal("11", Play.Text(Play.Level + "0/Text level"));
        // Level 11 is open, has no stars and is marked new. Level 12 is locked and shows no
        // number, and the third slot is hidden because there are 12 levels.
        Assert.True(On(Play.Level + "0/Image new") && !On(Play.Level + "0/Imageclose") && !On(Play.Level + "0/Image Star1"));
        Assert.True(On(Play.Level + "1/Imageclose") && !On(Play.Level + "1/Text level") && !On(Play.Level + "1/Image new"));
        Assert.False(On(Play.Level + "2"));
        // Clicking a locked level changes nothing: the scene stays Choose and no energy is taken.
        Play.Click(Play.Level + "1");
        EngineHost.Wait(1);
        Assert.Equal(("Choose", 30), (EngineHost.ActiveScene, PlayerPrefs.GetInt("energy")));
        Play.Click("Canvas/GameObject_Level(Clone)/Button left");
        Assert.Equal("1", Play.Text(Play.Level + "0/Text level"));
        Assert.True(On(Play.Level + "9") && On(Play.Level + "0/Image Star3") && !On(Play.Level + "0/Image new"));
        Assert.True(On(Play.Level + "1/Image Star1") && !On(Play.Level + "1/Image Star2") && !On(Play.Level + "1/Imageclose"));
        // Paging right from level 11 returns to level 1, so the pages wrap around.
        Play.Click("Canvas/GameObject_Level(Clone)/Button right");
        Assert.Equal("11", Play.Text(Play.Level + "0/Text level"));
        Play.Click("Canvas/GameObject_Level(Clone)/Button right");
        Assert.Equal("1", Play.Text(Play.Level + "0/Text level"));
    }

    [Fact]
    public void LevelButtonEntersTheLevelWithEnoughEnergyElseOpensTheEnergyPopup()
    {
        Play.Start(() => Prefs("isPass_1", 1, "energy", 5, "bag_item_5", 2));
        Play.Click(Play.Level + "1");
        EngineHost.Wait(6);
        Assert.Equal("Game", EngineHost.ActiveScene);
        // 5 energy is exactly enough: entering level 2 takes all of it.
        Assert.Equal(0, PlayerPrefs.GetInt("energy"));
        Assert.Equal(2, Play.Game().guanjiaModel.Level);
        // The board has 7 × 10 = 70 piece objects. bag_item_5 shows as "2/3" on the missile
        // button, and an empty item shows "0/3".
        Assert.Equal(70, Play.Find("Canvas/GameObject qipan(Clone)/GameObject digit").transform.childCount);
        Assert.Equal("Level 2", Play.Text("Canvas/Panel Task(Clone)/Text level"));
        Assert.Equal("25", Play.Text("Canvas/Panel Task(Clone)/Text moves"));
        Assert.Equal("0 / 10", Play.Find("Canvas/Panel Task(Clone)/Panel task/qizi 4").GetComponentInChildren<Text>().text);
        Assert.True(On("Canvas/Panel Task(Clone)/Panel task/qizi 100") && !On("Canvas/Panel Task(Clone)/Panel task/qizi 1"));
        Assert.Equal("2/3", Play.Text("Canvas/Panel main(Clone)/Panel daoju/Button missile ver/Text count"));
        Assert.Equal("0/3", Play.Text("Canvas/Panel main(Clone)/Panel daoju/Button hammer/Text count"));
        // With 4 energy the level does not start; the energy popup opens and the scene stays
        // Choose.
        Play.Start(() => Prefs("energy", 4));
        Play.Click(Play.Level + "0");
        EngineHost.Wait(1);
        Assert.Equal("Choose", EngineHost.ActiveScene);
        Assert.True(On(Fill));
    }

    [Fact]
    public void PauseClosesRestartsWithEnergyCheckExitsAndSwitchesAudio()
    {
        Play.Start(() => Prefs("energy", 7));
        Play.EnterLevel(1);
        Play.Click("Canvas/Panel main(Clone)/Button pause");
        // 7 energy minus 5 for entering leaves 2, too few to restart, so the restart opens the
        // popup showing 2/30.
        Play.Click(Pause + "/Button restart");
        Assert.True(!On(Pause) && On(Fill));
        Assert.Equal("2/30", Play.Text(Fill + "/Text energy count"));
        Play.Start();
        Play.EnterLevel(1);
        GameObject board = Play.Find("Canvas/GameObject qipan(Clone)");
        Play.Click("Canvas/Panel main(Clone)/Button pause");
        Assert.True(On(Pause));
        Play.Click(Pause + "/Button close");
        Assert.False(On(Pause));
        Play.Click("Canvas/Panel main(Clone)/Button pause");
        Play.Click(Pause + "/Panel toggle/Toggle bgm");
        Play.Click(Pause + "/Panel toggle/Toggle sound");
        Assert.False(Audio.isTurnOnBGM || Audio.isTurnOnSound);
        Assert.Equal(0, PlayerPrefs.GetInt("isTurnOnBGM", 1) + PlayerPrefs.GetInt("isTurnOnSound", 1));
        Play.Click(Pause + "/Panel toggle/Toggle sound");
        Assert.True(Audio.isTurnOnSound && PlayerPrefs.GetInt("isTurnOnSound") == 1);
        Play.Click(Pause + "/Button restart");
        EngineHost.Wait(6);
        // Restarting destroys the old board object, which then compares equal to null, and the new
        // level accepts swaps.
        Assert.True(board == null && Play.Game().qipanView.enableExchange);
        Assert.Equal("Level 1", Play.Text("Canvas/Panel Task(Clone)/Text level"));
        // The switched-off music toggle stays off on the restarted level's pause panel.
        Assert.False(Play.Find(Pause + "/Panel toggle/Toggle bgm").GetComponent<Toggle>().isOn);
        Play.Click("Canvas/Panel main(Clone)/Button pause");
        Play.Click(Pause + "/Button exit");
        EngineHost.Wait(2);
        // A new folder starts at 30; entering and restarting each take 5, so exiting shows 20/30.
        Assert.Equal("20/30", Play.Text(Play.Main + "Panel energy/Text"));
    }

    [Fact]
    public void ShopPricesQuantityWithinBoundsBuysAndRefusesTooFewCoins()
    {
        Play.Start(() => Prefs("coinCount", 100));
        Play.Click(Play.Main + "Button Shop");
        Play.Click(Shop + "Panel/Panel item 0/Button_Item(Clone)#1");
        Assert.Equal("Middle energy bottle", Play.Text(Shop + "Text_Name"));
        Assert.Equal("Restores 5 energy.", Play.Text(Shop + "Text_Des"));
        Text price = Play.Find(Shop + "Text_Price").GetComponent<Text>();
        // Quantity starts at 1 and the price is quantity × 40. The price turns from yellow to the
        // dark red once the total (120) passes the 100 coins.
        Assert.Equal("1 40", Play.Text(Shop + "Text_Buy_Count") + " " + price.text);
        Play.Click(Shop + "Button_Add");
        Assert.Equal("2 80", Play.Text(Shop + "Text_Buy_Count") + " " + price.text);
        Assert.Equal(Color.yellow, price.color);
        Play.Click(Shop + "Button_Add");
        Assert.Equal("3 120", Play.Text(Shop + "Text_Buy_Count") + " " + price.text);
        Color darkRed = new Color(0.49803922f, 0.019607844f, 0.007843138f);
        Assert.Equal(darkRed, price.color);
        // The purchase is refused with a toast and the coins stay. At 2 bottles it goes through,
        // leaving 100 - 80 = 20 coins and a quantity of 0.
        Play.Click(Shop + "Button_Buy");
        Assert.Equal("You not have enough coin!", Toast());
        Assert.Equal(100, Play.Model<UserModel>().CoinCount);
        Play.Click(Shop + "Button_Sub");
        Assert.Equal(Color.yellow, price.color);
        Play.Click(Shop + "Button_Buy");
        Assert.Equal("20", Play.Text(Play.Main + "Image coin bg/Text"));
        Assert.Equal(2, PlayerPrefs.GetInt("bag_item_2"));
        Assert.Equal("0", Play.Text(Shop + "Text_Buy_Count"));
        // Sub stops at 0, and buying 0 changes nothing.
        Play.Click(Shop + "Button_Sub");
        Play.Click(Shop + "Button_Buy");
        Assert.Equal("0 0", Play.Text(Shop + "Text_Buy_Count") + " " + price.text);
        Assert.Equal(20, Play.Model<UserModel>().CoinCount);
        Play.Click(Shop + "Panel/Panel item 2/Button_Item(Clone)#2");
        Assert.Equal(darkRed, price.color);
        // Add stops at 99 after 100 clicks. This item costs 100 each, so it is already dark red
        // against 20 coins, and none is bought.
        for (int i = 0; i < 100; i++)
        {
            Play.Click(Shop + "Button_Add");
        }
        Assert.Equal("99 9900", Play.Text(Shop + "Text_Buy_Count") + " " + price.text);
        Assert.Equal(0, Play.Model<ItemModel>().GetItem(9).count);
    }

    private static void Stack(int i, string button)
    {
        // A frame runs before each click so the panels built by the previous click are in place.
        EngineHost.RunFrames(1);
        Play.Click(Bag + "Panel item/backpack button item(Clone)#" + i);
        EngineHost.RunFrames(1);
        Play.Click(Bag + "Panel item des(Clone)/" + button);
    }

    private static string Stacks()
    {
        EngineHost.RunFrames(1);
        string s = "";
        // Every Text under the item panel, in hierarchy order, each followed by a space.
        foreach (Text t in Play.Find(Bag + "Panel item").GetComponentsInChildren<Text>())
        {
            s += t.text + " ";
        }
        return s;
    }

    [Fact]
    public void BagStacksShowsDetailsSellsAndUsesEnergyBottles()
    {
        Play.Start(() => Prefs("energy", 14, "bag_item_1", 2, "bag_item_2", 1, "bag_item_3", 1, "bag_item_4", 25));
        Play.Click(Play.Main + "Button Backpack");
        Assert.False(On(Bag + "Panel sell"));
        // 25 of item 4 show as stacks of 10, 10 and 5.
        Assert.Equal("2 1 1 10 10 5 ", Stacks());
        Play.Click(Bag + "Panel item/backpack button item(Clone)#4");
        Assert.Equal("Step back", Play.Text(Bag + "Panel item des(Clone)/Text name"));
        Assert.Equal("Undoes your last move.", Play.Text(Bag + "Panel item des(Clone)/Panel des/Text item des"));
        Assert.False(On(Bag + "Panel item des(Clone)/Panel bottom"));
        Play.Click(Bag + "Panel item des(Clone)/Panel sell/Button sell");
        // Selling starts at 1 for 15 coins. Setting the slider to 5 and pressing sub gives 4 for
        // 60, so the buttons step from the slider's value.
        Assert.Equal("1 15", Play.Text(Bag + "Panel sell/Text count") + " " + Play.Text(Bag + "Panel sell/Text price"));
        Play.Click(Bag + "Panel sell/Button add");
        Assert.Equal("2 30", Play.Text(Bag + "Panel sell/Text count") + " " + Play.Text(Bag + "Panel sell/Text price"));
        Play.Find(Bag + "Panel sell/Slider").GetComponent<Slider>().value = 5;
        Play.Click(Bag + "Panel sell/Button sub");
        Assert.Equal("4 60", Play.Text(Bag + "Panel sell/Text count") + " " + Play.Text(Bag + "Panel sell/Text price"));
        Play.Click(Bag + "Panel sell/Button ok");
        Assert.Equal("60", Play.Text(Play.Main + "Image coin bg/Text"));
        // Selling 4 of 25 leaves stacks 10, 10, 1, and the 60 coins are added to 0.
        Assert.Equal("2 1 1 10 10 1 ", Stacks());
        Stack(2, "Panel bottom/Button use");
        // Using the bottle in the third stack raises energy from 14 to 24. Two more bottles bring
        // it to 30/30, where it stops.
        Assert.Equal(24, Play.Model<UserModel>().CurrentEnergy);
        Stack(1, "Panel bottom/Button use");
        Stack(0, "Panel bottom/Button use");
        Assert.Equal("30/30", Play.Text(Play.Main + "Panel energy/Text"));
        Assert.Equal("1 10 10 1 ", Stacks());
        // Using a bottle at full energy shows a toast and keeps both the count and the energy.
        Stack(0, "Panel bottom/Button use");
        Assert.True(Play.Find("Canvas top/Image energy full toast(Clone)") != null);
        Assert.Equal(1, PlayerPrefs.GetInt("bag_item_1"));
        Assert.Equal(30, Play.Model<UserModel>().CurrentEnergy);
        Play.Click(Bag + "Panel item/backpack button item(Clone)#0");
        EngineHost.RunFrames(2);
        // The detail panel is moved aside so that clicking the item panel beneath it lands
        // outside; the detail panel then closes.
        Play.Find(Bag + "Panel item des(Clone)").transform.position += new Vector3(300, 0, 0);
        EngineHost.Click(Bag + "Panel item");
        EngineHost.RunFrames(2);
        Assert.False(On(Bag + "Panel item des(Clone)"));
    }

    [Fact]
    public void SettingsSwitchAudioKeepItOverARestartAndClose()
    {
        Play.Start();
        Play.Click(Play.Main + "Button setting");
        Play.Click(Set + "/Panel toggle/Toggle bgm");
        Play.Click(Set + "/Panel toggle/Toggle sound");
        Assert.False(Audio.isTurnOnBGM || Audio.isTurnOnSound);
        Assert.Equal(0, PlayerPrefs.GetInt("isTurnOnBGM", 1) + PlayerPrefs.GetInt("isTurnOnSound", 1));
        Play.Click(Set + "/Button close");
        Assert.False(On(Set));
        // Restart keeps the folder, so both audio switches load as off and the toggles show it.
        Play.Restart();
        Assert.False(Audio.isTurnOnBGM || Audio.isTurnOnSound);
        Assert.False(Play.Find(Set + "/Panel toggle/Toggle bgm").GetComponent<Toggle>().isOn);
        Assert.False(Play.Find(Set + "/Panel toggle/Toggle sound").GetComponent<Toggle>().isOn);
        Play.Click(Play.Main + "Button setting");
        Play.Click(Set + "/Panel toggle/Toggle bgm");
        Assert.True(Audio.isTurnOnBGM && PlayerPrefs.GetInt("isTurnOnBGM") == 1);
    }

    [Fact]
    public void EnergyPopupBottlesFillUpSmallestFirstStartAndClose()
    {
        Play.Start(() => Prefs("isPass_1", 1, "energy", 3, "bag_item_1", 3, "bag_item_2", 1, "bag_item_3", 3));
        Play.Click(Play.Level + "1");
        // Closing the popup returns to the level screen without starting.
        Play.Click(Fill + "/Button close");
        Assert.True(!On(Fill) && EngineHost.ActiveScene == "Choose");
        Play.Click(Play.Level + "1");
        Assert.Equal("3/30", Play.Text(Fill + "/Text energy count"));
        // Start stays hidden at 3 energy. A small and a middle bottle make 3 + 1 + 5 = 9, enough
        // to show it. With no middle bottle left, its button takes no click.
        Assert.False(On(Fill + "/Button start"));
        Play.Click(Fill + "/Panel/Button small");
        Play.Click(Fill + "/Panel/Button middle");
        Assert.Equal("9/30", Play.Text(Play.Main + "Panel energy/Text"));
        Assert.Equal("2", Play.Text(Fill + "/Panel/Button small/Image"));
        Assert.False(EngineHost.Click(Fill + "/Panel/Button middle"));
        Assert.True(On(Fill + "/Button start"));
        Play.Click(Fill + "/Panel/Button big");
        Assert.Equal(19, Play.Model<UserModel>().CurrentEnergy);
        // Fill up uses the small bottles before a big one: 19 + 2 small = 21, then + 10 = 31. It
        // can go past 30 and leaves one big bottle.
        Play.Click(Fill + "/Button fill up");
        Assert.Equal("31/30", Play.Text(Fill + "/Text energy count"));
        Assert.Equal(0, PlayerPrefs.GetInt("bag_item_1") + PlayerPrefs.GetInt("bag_item_2"));
        Assert.Equal(1, PlayerPrefs.GetInt("bag_item_3"));
        Assert.False(EngineHost.Click(Fill + "/Button fill up"));
        Play.Click(Fill + "/Panel/Button big");
        Assert.StartsWith("You're full of energy", Toast());
        Assert.Equal(1, PlayerPrefs.GetInt("bag_item_3"));
        Play.Click(Fill + "/Button start");
        EngineHost.Wait(6);
        Assert.Equal("Level 2", Play.Text("Canvas/Panel Task(Clone)/Text level"));
        // Starting from the popup enters level 2 and takes 5 of the 31.
        Assert.Equal(26, PlayerPrefs.GetInt("energy"));
        Play.Start(() => Prefs("energy", 7));
        Play.EnterLevel(1);
        Play.Click("Canvas/Panel main(Clone)/Button pause");
        Play.Click(Pause + "/Button restart");
        // Closing the popup after a paused restart leaves the level and returns to Choose.
        Play.Click(Fill + "/Button close");
        EngineHost.Wait(2);
        Assert.Equal("Choose", EngineHost.ActiveScene);
    }

    [Fact]
    public void RewardAdAddsTenEnergyLoadingFirstIfNeededAndToastsAfterThreeFailures()
    {
        Play.Start(() => Prefs("energy", 5));
        Play.Click(Play.Main + "Panel energy/Button add");
        Play.Click("Canvas/Panel reward ad(Clone)/Button ok");
        Assert.False(On("Canvas/Panel reward ad(Clone)"));
        // The reward lands between 1.9 and 2.1 seconds after ok: energy goes from 5 to 15.
        EngineHost.Wait(1.9f);
        Assert.Equal(5, Play.Model<UserModel>().CurrentEnergy);
        EngineHost.Wait(0.2f);
        Assert.Equal("15/30", Play.Text(Play.Main + "Panel energy/Text"));
        Play.Click(Play.Main + "Panel energy/Button add");
        Play.Click("Canvas/Panel reward ad(Clone)/Button ok");
        // The second ad pays out between 2.9 and 3.1 seconds.
        EngineHost.Wait(2.9f);
        Assert.Equal(15, Play.Model<UserModel>().CurrentEnergy);
        EngineHost.Wait(0.2f);
        Assert.Equal(25, Play.Model<UserModel>().CurrentEnergy);
        // The flag is set before the scene starts. The failure toast appears only after 3 seconds,
        // and energy stays at the new folder's 30.
        Play.Start(() => AdsMgr.NetworkDown = true);
        Play.Click(Play.Main + "Panel energy/Button add");
        Play.Click("Canvas/Panel reward ad(Clone)/Button ok");
        EngineHost.Wait(2.9f);
        Assert.Null(EngineHost.Find("Canvas top/Image toast(Clone)"));
        EngineHost.Wait(0.2f);
        Assert.Equal("Failed to load reward ad !", Toast());
        Assert.Equal(30, Play.Model<UserModel>().CurrentEnergy);
    }

    [Fact]
    public void EnergyCoinsItemsAndStarsSurviveARestart()
    {
        Play.Start(() => Prefs("coinCount", 100, "energy", 20));
        Play.Click(Play.Main + "Button Shop");
        // Two of the first item cost 20 coins, leaving 80. Using one raises energy from 20 to 21.
        Play.Click(Shop + "Panel/Panel item 0/Button_Item(Clone)#0");
        Play.Click(Shop + "Button_Add");
        Play.Click(Shop + "Button_Buy");
        Play.Click(Play.Main + "Button Backpack");
        Stack(0, "Panel bottom/Button use");
        Play.Model<LevelModel>().SetPassLevel(1, 2, 1500);
        Play.Restart();
        // All of this is read back from the same folder after Restart, and passing level 1 leaves
        // level 2 open.
        Assert.Equal("21/30", Play.Text(Play.Main + "Panel energy/Text"));
        Assert.Equal("80", Play.Text(Play.Main + "Image coin bg/Text"));
        Assert.Equal(1, Play.Model<ItemModel>().GetItem(1).count);
        Assert.True(On(Play.Level + "0/Image Star2") && !On(Play.Level + "0/Image Star3"));
        Assert.False(On(Play.Level + "1/Imageclose"));
    }
}
