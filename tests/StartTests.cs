/*
 * Launches the game once and checks start-up in two phases: while the first scene is still
 * preloading, then after a wait, when the level screen, the cached resources, ad state, the energy
 * text and the hidden panels are asserted.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartPreloadsWithTheBarInitialisesAdsAndOpensTheLevelScreenWithItsPanels()
    {
        Play.Start(null, 0.3f);
        Assert.Equal("House", EngineHost.ActiveScene);
        float fill = Play.Find("Canvas/Image progress").GetComponent<Image>().fillAmount;
        // A value strictly between 0 and 1 shows that the bar was sampled partway through the
        // preload.
        Assert.True(fill > 0 && fill < 1);
        EngineHost.Wait(3);
        Assert.Equal("Choose", EngineHost.ActiveScene);
        Assert.Equal(PRE_LOAD_RESOURCE.resource.Length, ResMgr.resDic.Count);
        Assert.True(Singleton<AdsMgr>.Instance.GetRewardVideo().IsLoaded());
        Assert.Equal("30/30", Play.Text(Play.Main + "Panel energy/Text"));
        foreach (string panel in new[] { "Panel Shop", "Panel Backpack", "Panel setting", "Panel reward ad", "Panel fill energy" })
        {
            Assert.False(Play.Find("Canvas/" + panel + "(Clone)").activeSelf);
        }
    }
}
