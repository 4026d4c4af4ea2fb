using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartShowsSavedCoinsHidesTheShopPlaysMusicAndCreatesTheServices()
    {
        PlayerPrefs.SetInt("Coins", 12);
        var main = MainScene.Build();
        Engine.Step();

        Assert.Equal("12", main.Shop.CurrentCoinsText.text);
        Assert.Equal("12", main.Shop.MainSceneCoinsText.text);
        Assert.False(main.Shop.gameObject.activeSelf);
        Assert.Equal("StartScene", main.Sound.BackgroundAudio.clip.name);
        Assert.True(main.Sound.BackgroundAudio.isPlaying);
        Assert.NotNull(Object.FindObjectOfType<YManager>());
        Assert.NotNull(Object.FindObjectOfType<YPurchaseBridge>());
        Assert.Contains(Log, line => line.StartsWith("YFirebase"));
    }
}
