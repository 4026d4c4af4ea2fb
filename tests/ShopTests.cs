/*
 * Drives the shop through the main scene and checks several behaviours. Coins are added, saved and
 * read back after Restart. Farm items and a mini-game are bought with coins, and bought coins
 * arrive only once the test billing bridge pays. The shop container pages and snaps, store mode
 * toggles, and the sound manager plays clips by type and source. Menu gives each test a settled
 * menu, and Item picks a shop entry by type, narrowing Coin entries by identifier. Time moves only
 * through Engine steps and runs, and the waits carry game-time limits.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Builds the scene, gives it one frame to wake, taps Play and asserts the menu settles, so
    /// callers begin from an idle menu.
    /// </summary>
    static MainScene Menu()
    {
        var main = MainScene.Build();
        Engine.Step();
        Tap(main.PlayButton);
        Assert.True(main.WaitIdle());
        return main;
    }

    static ShopItem Item(MainScene main, ShopItemType type, Enums.BuyMoney id = Enums.BuyMoney.buymoney_10)
    {
        // For any type but Coin the short-circuit skips the identifier test and the first entry of
        // that type wins. For Coin the entry must also match id, which defaults to buymoney_10.
        // First throws when nothing matches.
        return main.ShopItems.First(x => x.Type == type && (type != ShopItemType.Coin || x.s_identifier == id));
    }

    [Fact]
    public void AddedCoinsAreSavedShownOnEveryTextAndReadBackAtTheNextStart()
    {
        var main = MainScene.Build();
        main.Shop.AddCoins(7);
        Assert.Equal("7", main.Shop.CurrentCoinsText.text);
        Assert.Equal("7", main.Shop.MainSceneCoinsText.text);

        // Restart rebuilds over the saved prefs, and one step lets the shop load before the count
        // and text are read.
        main = Restart();
        Engine.Step();
        Assert.Equal(7, main.Shop.CurrentCoins);
        Assert.Equal("7", main.Shop.MainSceneCoinsText.text);

        // A shop that wakes before the SceneHolder keeps the saved coins too.
        main = Restart(m =>
        {
            // SetParent appends the holder as Root's last child again, which is how this case puts
            // the shop ahead of the holder; the saved 7 must still load.
            m.Holder.transform.SetParent(m.Assets.transform);
            m.Holder.transform.SetParent(m.Root.transform);
        });
        Assert.Equal(7, main.Shop.CurrentCoins);
    }

    [Fact]
    public void AFarmItemBoughtWithCoinsIsSavedShownAfterARestartAndSparkles()
    {
        var main = Menu();
        main.Shop.ChangeContent(1);
        Assert.True(main.WaitIdle());
        var fence = Item(main, ShopItemType.Fence);
        Tap(fence.Button.transform.position);
        // The buy-coins screen may already be at its target on the first frame, so position is
        // checked before waiting up to two seconds. With no coins the tap must open this screen
        // instead of buying.
        Assert.True(main.Shop.BuyCoinsScreen.transform.position == main.Shop.BuyCoinsScreen.Target || Engine.RunUntil(
            () => main.Shop.BuyCoinsScreen.transform.position == main.Shop.BuyCoinsScreen.Target, 2));
        Assert.False(fence.IsBought);

        main.Shop.CloseBuyCoinsScreen();
        Engine.Run(2);
        // 25 coins leaving 5 after the tap means the fence costs 20.
        main.Shop.AddCoins(25);
        main.Shop.ChangeContent(1);
        main.WaitIdle();
        Tap(fence.Button.transform.position);
        Assert.Equal(5, main.Shop.CurrentCoins);
        Assert.True(fence.IsBought);
        var look = main.Farm.FarmItems.First(x => x.Type == FarmItemType.Fence);
        Assert.Equal("FencePainted", look.SpriteRenderer.sprite.name);
        // Exactly one Sparkle-tagged object must appear, and the shop then closes on its own.
        Assert.True(Engine.RunUntil(() => GameObject.FindGameObjectsWithTag("Sparkle").Length == 1, 2));
        Assert.True(Engine.RunUntil(() => !main.Shop.gameObject.activeSelf, 2));

        main = Restart();
        main.Shop.ChangeContent(1);
        Engine.Step();
        // After restart the fence button stays hidden and the painted sprite stays, so both come
        // from saved state.
        Assert.False(Item(main, ShopItemType.Fence).Button.activeSelf);
        Assert.Equal("FencePainted", main.Farm.FarmItems.First(x => x.Type == FarmItemType.Fence).SpriteRenderer.sprite.name);
    }

    [Fact]
    public void AMiniGameBoughtInTheShopCostsCoinsAndOpens()
    {
        var main = Menu();
        main.Shop.AddCoins(12);
        main.Shop.ChangeContent(2);
        Assert.True(main.WaitIdle());
        Tap(Item(main, ShopItemType.Carrot).Button.transform.position);
        // 12 coins leaving 2 means the carrot game costs 10. The tap must then open
        // Holder.Scenes[0] and hide the menu.
        Assert.Equal(2, main.Shop.CurrentCoins);
        Assert.True(Engine.RunUntil(() => main.Holder.Scenes[0].Scene.activeSelf, 5));
        Assert.False(main.Menu.activeSelf);
    }

    [Fact]
    public void BoughtCoinsComeOnlyWhenBillingPaysAndARewardedAdAddsItsCoins()
    {
        var main = Menu();
        main.Shop.ChangeContent(0);
        Assert.True(main.WaitIdle());
        Tap(Item(main, ShopItemType.Coin).Button.transform.position);
        // Billing does not pay yet, so after two steps the coins stay 0 and a "not paid" line is
        // logged.
        Engine.Step(2);
        Assert.Equal(0, main.Shop.CurrentCoins);
        Assert.Contains(Log, line => line.Contains("not paid"));

        YPurchaseBridge.PayForTests(true);
        Tap(Item(main, ShopItemType.Coin).Button.transform.position);
        // Once PayForTests(true) is set, the 10 coins arrive one step after the tap, not during
        // it.
        Assert.Equal(0, main.Shop.CurrentCoins);
        Engine.Step();
        Assert.Equal(10, main.Shop.CurrentCoins);

        Tap(Item(main, ShopItemType.Coin, Enums.BuyMoney.buymoney_Rewarded).Button.transform.position);
        Engine.Step();
        // The rewarded entry adds 5: 10 + 5 = 15, also stored under the Coins key.
        Assert.Equal(15, main.Shop.CurrentCoins);
        Assert.Equal(15, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void TheShopOpensOnAPagePagesAndSnapsAndCloses()
    {
        var main = Menu();
        main.Shop.ChangeContent(0);
        Assert.True(main.WaitIdle());
        Assert.Equal(main.Shop.Shop.Target, main.Shop.Shop.transform.position);
        // OpenWithDelay(0.5, 1) keeps page 0 at 0.4 s and shows only page 1 by 0.6 s.
        main.Shop.OpenWithDelay(0.5f, 1);
        Engine.Run(0.4f);
        Assert.True(main.Shop.Contents[0].gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.Equal(new[] { false, true, false }, main.Shop.Contents.Select(c => c.gameObject.activeSelf));
        Engine.Run(2);

        var pages = main.Shop.Container;
        main.Shop.MoveRight();
        Engine.Run(1);
        // Each page step moves the container 2.5 in local x. Two more rights after -2.5 stop at
        // -5, so paging clamps at the third page, and one left returns to -2.5.
        Assert.Equal(-2.5f, pages.localPosition.x, 2);
        main.Shop.MoveRight();
        main.Shop.MoveRight();
        Engine.Run(1);
        Assert.Equal(-5f, pages.localPosition.x, 2);
        main.Shop.MoveLeft();
        Engine.Run(1);
        Assert.Equal(-2.5f, pages.localPosition.x, 2);

        var start = pages.position + new Vector3(0, 0.4f);
        // A 2.1 drag to the right, started 0.4 above the container, snaps it back one page to x =
        // 0.
        Drag(start, start + new Vector3(2.1f, 0));
        Engine.Run(1);
        Assert.Equal(0f, pages.localPosition.x, 2);

        // A quick right then left leaves no move pulling the other way.
        main.Shop.MoveRight();
        // A right cancelled at once by a left must leave nothing pending, so the two rights after
        // it land exactly on -5.
        main.Shop.MoveLeft();
        Engine.Run(1);
        main.Shop.MoveRight();
        main.Shop.MoveRight();
        Engine.Run(1);
        Assert.Equal(-5f, pages.localPosition.x, 2);

        main.Shop.Close();
        Assert.True(Engine.RunUntil(() => !main.Shop.gameObject.activeSelf, 2));
    }

    [Fact]
    public void StoreModeTogglesThroughAFadeAndTheCoinsOpenTheCoinPage()
    {
        var main = Menu();
        var character = main.Holder.CurrentScene.Character;
        // Store mode shows the Bear sprite, hides the character, the basket's parent and the start
        // button, and shows farm icons. Each icon's second line point lies within 0.05 of the icon
        // one unit forward.
        Tap(main.ShopButton);
        Assert.True(main.WaitIdle());
        Assert.Equal("Bear", main.Farm.ShopButtonSpriteRenderer.sprite.name);
        Assert.False(character.gameObject.activeSelf);
        Assert.False(main.Basket.transform.parent.gameObject.activeSelf);
        Assert.False(main.Holder.StartSceneButton.activeSelf);
        var icon = main.Farm.FarmItems[0].IconSpriteRenderer;
        Assert.True(icon.gameObject.activeSelf);
        Assert.True(Vector3.Distance(icon.transform.position + Vector3.forward, icon.GetComponent<LineRenderer>().positions[1]) < 0.05f);

        // The coins button opens the shop straight on page 0.
        Tap(main.CoinsButton);
        Assert.True(main.WaitIdle());
        Assert.True(main.Shop.gameObject.activeSelf);
        Assert.True(main.Shop.Contents[0].gameObject.activeSelf);
        main.Shop.Close();
        main.WaitIdle();

        Tap(main.ShopButton);
        Assert.True(main.WaitIdle());
        Assert.Equal(main.Farm.ShopSprite, main.Farm.ShopButtonSpriteRenderer.sprite);
        Assert.True(character.gameObject.activeSelf);
        Assert.False(icon.gameObject.activeSelf);

        // Entering store mode, returning to start and playing again must let the next shop tap
        // enter store mode with the Bear sprite once more.
        Tap(main.ShopButton);
        main.WaitIdle();
        Tap(main.ReturnToStartButton);
        Assert.True(main.WaitIdle());
        Tap(main.PlayButton);
        main.WaitIdle();
        Tap(main.ShopButton);
        Assert.True(main.WaitIdle());
        Assert.Equal("Bear", main.Farm.ShopButtonSpriteRenderer.sprite.name);
    }

    [Fact]
    public void SoundsPlayByTypeAndSourceAndUnknownNamesOnlyLog()
    {
        var main = MainScene.Build();
        var game = main.GameManager;
        // Named clips go onto the audio source at the given index. The repeat source plays until
        // StopRepeatSound, which also clears its clip.
        game.PlayFarmSound("MagicShort", 2);
        Assert.Equal("MagicShort", main.Sound.AudioSources[2].clip.name);
        game.PlayRepeatSound("BugFly");
        Assert.True(main.Sound.RepeatAudioSource.isPlaying);
        game.StopRepeatSound();
        Assert.False(main.Sound.RepeatAudioSource.isPlaying);
        Assert.Null(main.Sound.RepeatAudioSource.clip);

        game.PlaySound(SoundType.Random);
        Assert.StartsWith("FarmTune", main.Sound.BackgroundAudio.clip.name);

        game.PlayFarmSound("Moo", 1);
        // An unknown name only logs this line and leaves source 1 without a clip.
        Assert.Contains("Clip with name \" Moo \" not found)", Log);
        Assert.Null(main.Sound.AudioSources[1].clip);

        game.PlaySoundWithDelay(SoundType.Farm, "KillMole", 1, 0.3f);
        game.PlayAndRepeatSound(SoundType.Farm, "CowEat", 3, 0.2f, 1);
        // By 0.4 s both delayed clips are in place: KillMole on source 1 after 0.3 s and CowEat on
        // source 3 after 0.2 s. Source 0 stays unused.
        Engine.Run(0.4f);
        Assert.Equal("KillMole", main.Sound.AudioSources[1].clip.name);
        Assert.Equal("CowEat", main.Sound.AudioSources[3].clip.name);
        Assert.Null(main.Sound.AudioSources[0].clip);
    }
}
