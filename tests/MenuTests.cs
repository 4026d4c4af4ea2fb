/*
 * Checks the main menu built by MainScene.Build: start-screen state read from saved coins, the
 * Play transition, opening and leaving a scene, the level-done reward, going back to the start,
 * and the three service buttons. Most tests go through Play, which steps one frame so start-up
 * runs, taps Play, requires input to be blocked during the transition and waits for idle. Scenes
 * are added through the build callback, either as a full EggsScene or as empty roots under a shop
 * type, and the holder moves through them in the order they were added.
 */
using UnityEngine;
using Xunit;
using static SceneKit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartShowsSavedCoinsHidesTheShopPlaysMusicAndCreatesTheServices()
    {
        // Saved before the build so that start-up reads 12 into both coin texts.
        PlayerPrefs.SetInt("Coins", 12);
        var main = MainScene.Build();
        // One frame lets start-up fill the texts, start the music and create the services.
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

    MainScene Play(System.Action<MainScene> addScenes = null)
    {
        var main = MainScene.Build(addScenes);
        Engine.Step();
        Tap(main.PlayButton);
        // Input is blocked right after the tap, which shows the transition runs over several
        // frames.
        Assert.True(GeneralSettings.IsBlockInput);
        Assert.True(main.WaitIdle());
        return main;
    }

    [Fact]
    public void PlayAnimatesTheStartButtonsAwayAndTheCharacterWalksInWithItsCloud()
    {
        var main = Play();
        var character = main.Holder.CurrentScene.Character;

        // Play moves the play button and the left buttons to their targets and the shop button
        // back to its origin; going back to the start reverses this.
        Assert.Equal(main.Holder.PlayButton.Target, main.Holder.PlayButton.transform.position);
        Assert.Equal(main.Holder.LeftButtons.Target, main.Holder.LeftButtons.transform.position);
        Assert.Equal(character.StartLevelPosition, character.transform.position);
        Assert.True(character.Cloud.activeSelf);
        Assert.Equal(main.Holder.ShopButton.Origin, main.Holder.ShopButton.transform.position);
        Assert.Equal("GameChooseMenu", main.Sound.BackgroundAudio.clip.name);
        Assert.Equal("SingingBirds", main.Sound.AudioSources[1].clip.name);
        // The menu camera sits at MenuX, while an open scene puts it at x 0.
        Assert.Equal(new Vector3(MainScene.MenuX, 0, -10), main.Camera.transform.position);
    }

    [Fact]
    public void TheCloudOpensTheSceneWhichAnnouncesStage1ASecondLaterAndABadIndexOnlyLogs()
    {
        EggsScene eggs = null;
        var main = Play(m => eggs = EggsScene.Build(m));
        // Tapping the cloud's position opens the holder's current scene.
        Tap(main.Holder.CurrentScene.Character.Cloud.transform.position);
        Assert.True(Engine.RunUntil(() => eggs.Manager.gameObject.activeSelf, 2));

        Assert.False(main.Menu.activeSelf);
        Assert.True(main.ReturnButton.activeSelf);
        Assert.Equal(new Vector3(0, 0, -10), main.Camera.transform.position);
        // Worms appear between 0.9 and 1.1 seconds after the manager turns on, which is when stage
        // 1 is announced.
        Engine.Run(0.9f);
        Assert.False(eggs.Worms.gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.True(eggs.Worms.gameObject.activeSelf);

        main.WaitIdle();
        // Index 7 lies past the one scene added here, so the call only logs and the menu stays
        // hidden.
        main.Holder.OpenScene(7);
        main.WaitIdle();
        Assert.Contains("Scene with 7 index not exist", Log);
        Assert.False(main.Menu.activeSelf);
    }

    [Fact]
    public void ReturnGoesBackToTheMenuAndTheNextScenesCharacterWalksIn()
    {
        EggsScene eggs = null;
        var main = Play(m =>
        {
            eggs = EggsScene.Build(m);
            // An empty second scene under the carrot type gives return a next scene to move to,
            // Scenes[1].
            m.AddScene(ShopItemType.Carrot, Obj("CarrotsScene", m.Root, active: false));
        });
        main.Holder.OpenScene();
        main.WaitIdle();
        Tap(main.ReturnButton.transform.position);
        Assert.True(main.WaitIdle());

        var next = main.Holder.Scenes[1];
        Assert.True(main.Menu.activeSelf);
        Assert.False(eggs.Manager.gameObject.activeSelf);
        Assert.False(main.ReturnButton.activeSelf);
        Assert.Same(next, main.Holder.CurrentScene);
        Assert.True(Engine.RunUntil(() => next.Character.Cloud.activeSelf, 3));
        // Once the next scene's character walks in, the previous character is hidden.
        Assert.False(main.Holder.Scenes[0].Character.gameObject.activeSelf);
    }

    [Fact]
    public void LevelDoneBringsTheBasketToTheCharacterAndAddsFiveToTenCoins()
    {
        var main = Play(m =>
        {
            m.AddScene(ShopItemType.Apple, Obj("ApplesScene", m.Root, active: false));
            m.AddScene(ShopItemType.Fish, Obj("FishScene", m.Root, active: false));
        });
        var played = main.Holder.CurrentScene;
        main.Holder.OpenScene();
        main.WaitIdle();
        // LevelDone is called directly instead of finishing the stages.
        main.Holder.LevelDone();

        Assert.True(Engine.RunUntil(() => main.Basket.gameObject.activeSelf, 5));
        Assert.True(main.Menu.activeSelf);
        // The basket shows the apple content, the type of the first scene added, which is the one
        // played.
        Assert.True(main.Basket.ContentItems.Find(x => x.Type == ShopItemType.Apple).Content.activeSelf);
        Assert.Same(played.Character.transform, main.Basket.transform.parent);
        // Coins are gathered by tag every frame into a set, so a coin seen over many frames counts
        // once and exactly three distinct coins are expected.
        var coins = new System.Collections.Generic.HashSet<GameObject>();
        Assert.True(Engine.RunUntil(() =>
        {
            coins.UnionWith(GameObject.FindGameObjectsWithTag("Coin"));
            return main.Holder.CurrentScene != played;
        }, 12));
        Assert.Equal(3, coins.Count);
        Assert.True(main.IsIdle);

        // No coins are saved in this test, so the stored total equals the reward of 5 to 10.
        int added = PlayerPrefs.GetInt("Coins");
        Assert.InRange(added, 5, 10);
        Assert.Equal(added.ToString(), main.Shop.MainSceneCoinsText.text);
        Assert.False(main.Basket.gameObject.activeSelf);
    }

    [Fact]
    public void ReturnToStartRestoresTheStartButtonsAndMusic()
    {
        var main = Play();
        Tap(main.ReturnToStartButton);
        Assert.True(main.WaitIdle());

        Assert.Equal(main.Holder.PlayButton.Origin, main.Holder.PlayButton.transform.position);
        Assert.Equal(main.Holder.RightButtons.Origin, main.Holder.RightButtons.transform.position);
        Assert.Equal(main.Holder.ShopButton.Target, main.Holder.ShopButton.transform.position);
        Assert.True(main.Holder.PlayButtonAnimator.enabled);
        Assert.Equal("StartScene", main.Sound.BackgroundAudio.clip.name);
        Assert.Equal(new Vector3(0, 0, -10), main.Camera.transform.position);
    }

    [Fact]
    public void ExitRateAndWebsitePlayTheirSoundsPressAndCallTheService()
    {
        var main = MainScene.Build();
        Engine.Step();

        Tap(main.RateButton);
        Assert.Equal("RateButton", main.Sound.AudioSources[0].clip.name);
        // A tap presses the button down to 0.92 of its size, and it is back at full size 0.2
        // seconds later.
        Assert.Equal(0.92f, main.RateButton.transform.localScale.x, 3);
        Engine.Run(0.2f);
        Assert.Equal(Vector3.one, main.RateButton.transform.localScale);
        Assert.Contains(Log, line => line.Contains("rate the app"));

        Tap(main.WebsiteButton);
        Assert.Equal("WebSiteButton", main.Sound.AudioSources[0].clip.name);
        Engine.Run(0.2f);
        Assert.Contains(Log, line => line.Contains("open the site"));

        Tap(main.ExitButton);
        Assert.Equal("ExitButton", main.Sound.AudioSources[0].clip.name);
        Assert.True(Engine.IsQuit);
    }
}
