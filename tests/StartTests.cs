using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartLoadsHouseFillsTheBarAndOpensTheLevelScreen()
    {
        Play.Start();
        Assert.Equal("Choose", EngineHost.ActiveScene);
        Assert.Equal("30/30", Play.Text(Play.Main + "Panel energy/Text"));
        Assert.Equal("0", Play.Text(Play.Main + "Image coin bg/Text"));
        Assert.False(Play.Find("Canvas/Panel Shop(Clone)").activeSelf);
    }
}
