/*
 * Builds the game's main scene as a GameObject tree under an inactive root, wiring each
 * component's fields as a saved scene would, then activates it. Build runs Create, then lets the
 * caller add mini-game scenes through AddScene, then loads. Create makes the SceneHolder first,
 * then the managers, start screen, menu, shop and farm, and later steps read fields that earlier
 * ones set. IsIdle and WaitIdle let a caller wait until fades and input blocks have cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

// The game's main scene, built from its own classes as the scene file would hold them: the
// managers, the start screen, the menu with its characters, basket and coins, the shop, the farm
// and the fade. Scene files and art are not shipped: sprites are blank placeholders.
public sealed class MainScene
{
    /// <summary>
    /// Menu objects sit at MenuX plus their own x, and the camera's menu position is (MenuX, 0,
    /// -10) against (0, 0, -10) for mini-game scenes.
    /// </summary>
    public const float MenuX = 3.55f;

    /// <summary>
    /// Clip names for the UI sound holder; CreateManagers copies this array and FarmSounds into new
    /// lists, one per holder.
    /// </summary>
    static readonly string[] UiSounds = { "EnterButton", "BackButton", "ExitButton", "RateButton", "WebSiteButton",
        "OpenMenuSound", "CloseMenuSound", "WhenBuyCoins", "WhenBuyCouns_MainSound", "SingingBirds" };
    static readonly string[] FarmSounds = { "ActiveSmoke", "BasketJoin", "BasketLeft", "BasketMove", "BugFly", "BugFlyMany",
        "ClipperJoin", "ClipperWorkSound", "CloseJarTopGlass", "CloseTopBottleMetal", "CowEat", "CowMove", "CowSound",
        "DropFertilizer", "DropFishRod", "FillCanSound", "FishSplashes", "FlowingHoney", "FlowingMilk", "FlyBeeSound",
        "FlyBeeSoundMany", "GainCoins", "GetFishRod", "GetGroundByShovel1", "HandWithSeeds", "HandWithShovel",
        "HandWithSmoker", "HandWithTree", "HenCackle", "HenEatWorm", "HoneyHeathJoin", "IdleWorkingMachineSound",
        "JarJoinLong", "JarLeftLong", "JarMove", "KillMole", "MachineArrived", "MachineMoveForward", "MagicShort",
        "MagicWormAppear", "MainMagic", "MainMagic1", "MakeWoolSound", "MilkTableMove", "MoleJoin", "MoveHoneyHeathHandle",
        "MoveRavensSound", "OpenHive", "PickWorm", "PourGround", "RavensCroak", "SeedsSoundLong", "SheepMove",
        "SheepTableMove", "SoundTopBottleOnTableMetal", "TreeGrowing", "WaterSplashes", "WormMove", "3CansApper",
        "CharacterWalk", "CharacterStop" };

    // Assets holds prefabs as Unity keeps them: active objects that only their copies wake.
    public GameObject Root, Assets, Menu, ReturnButton;
    public GameManager GameManager;
    public SoundManager Sound;
    public SceneHolder Holder;
    public ShopManager Shop;
    public FarmManager Farm;
    public MenuBasket Basket;
    public Camera Camera;
    /// <summary>
    /// Handles kept for callers who tap them; CoinsButton is set in CreateShop and ShopButton in
    /// CreateFarm.
    /// </summary>
    public MouseDownBehaviour PlayButton, ReturnToStartButton, ShopButton, CoinsButton, ExitButton, RateButton, WebsiteButton;
    /// <summary>
    /// Filled by AddShopItem in call order: the 5 and 10 coin offers, the permanent fence, then the
    /// carrot.
    /// </summary>
    public readonly List<ShopItem> ShopItems = new List<ShopItem>();

    // No fade, move or animation holds the input.
    public bool IsIdle
    {
        // True only when no global input block is set and the fade's raycast blocker is inactive;
        // it reads Holder.Fade, which CreateManagers sets.
        get { return !GeneralSettings.IsBlockInput && !Holder.Fade.RaycastBlock.activeSelf; }
    }

    public bool WaitIdle(float seconds = 15)
    {
        // Runs frames until IsIdle holds or the given seconds (15 by default) pass, and returns
        // whatever Engine.RunUntil reports.
        return Engine.RunUntil(() => IsIdle, seconds);
    }

    // Builds the scene with the mini-game scenes that addScenes adds (an empty one if none), then
    // loads it.
    public static MainScene Build(Action<MainScene> addScenes = null)
    {
        var main = new MainScene();
        // Create must come before addScenes, since AddScene uses Menu, Holder and Basket.
        main.Create();
        addScenes?.Invoke(main);
        // With no mini-game added, an empty inactive scene is registered as Carrot, so
        // Holder.Scenes holds at least one entry when the root loads.
        if (main.Holder.Scenes.Count == 0) main.AddScene(ShopItemType.Carrot, Obj("EmptyScene", main.Root, active: false));
        // The root becomes active only here, after all wiring, including added scenes, is in
        // place.
        Load(main.Root);
        return main;
    }

    void Create()
    {
        // Assets starts inactive, so active children placed under it, such as the sparkle, do not
        // run while they sit there.
        Root = Obj("Main", null, active: false);
        Assets = Obj("Assets", Root, active: false);
        // SceneHolder wakes first: it reads the saved coins before the shop writes any.
        Holder = Add<SceneHolder>(Root, "SceneHolder");
        CreateManagers();
        Menu = Obj("MainScene", Root);
        Holder.MainScene = Menu;
        CreateStartScreen();
        // CreateShop needs Holder.SceneCoins from CreateMenu, and CreateFarm needs Shop and
        // Holder.ShopButton, so these three keep this order.
        CreateMenu();
        CreateShop();
        CreateFarm();
    }

    void CreateManagers()
    {
        GameManager = Add<GameManager>(Root, "GameManager");
        Sound = GameManager.gameObject.AddComponent<SoundManager>();
        GameManager.SoundManager = Sound;
        Sound.Path = "Sounds";
        Sound.BackgroundAudio = Add<AudioSource>(GameManager.gameObject, "Background");
        Sound.RepeatAudioSource = Add<AudioSource>(GameManager.gameObject, "Repeat");
        // Five general audio sources, apart from the background and repeat sources.
        for (int i = 0; i < 5; i++) Sound.AudioSources.Add(Add<AudioSource>(GameManager.gameObject, "Source" + i));
        Sound.Holders.Add(new SoundHolder { Folder = "UI", Type = SoundType.UI, Sounds = new List<string>(UiSounds) });
        Sound.Holders.Add(new SoundHolder { Folder = "Farm", Type = SoundType.Farm, Sounds = new List<string>(FarmSounds) });
        Sound.Holders.Add(new SoundHolder { Folder = "Music", Type = SoundType.Background, Sounds = new List<string> { "StartScene", "GameChooseMenu" } });
        Sound.Holders.Add(new SoundHolder { Folder = "Random", Type = SoundType.Random, Sounds = new List<string> { "FarmTune1", "FarmTune2" } });

        var curves = Add<CurvesHolder>(Root, "Curves");
        // One linear 0-to-1 curve for every CurveType value, so each value has an entry.
        foreach (CurveType type in Enum.GetValues(typeof(CurveType)))
            curves.Curves.Add(new CurveItem { Type = type, Curve = AnimationCurve.Linear(0, 0, 1, 1) });

        Camera = Add<Camera>(Root, "Main Camera", 0, 0, -10);
        Camera.tag = "MainCamera";
        // Size 1 shows 2 units of height; at the 1920 by 1080 screen the view is 2 × 1920 / 1080 ≈
        // 3.56 units wide, about MenuX, so the menu view lies one screen width right of the scene
        // view.
        Camera.orthographicSize = 1;
        var cameraManager = Camera.gameObject.AddComponent<CameraManager>();
        cameraManager.SceneCameraPosition = new Vector3(0, 0, -10);
        cameraManager.MenuCameraPosition = new Vector3(MenuX, 0, -10);
        Holder.CameraManager = cameraManager;

        var fade = Add<Fade>(Root, "Fade");
        fade.FadeTexture = new Texture2D { name = "Black" };
        // The blocker is centred at MenuX / 2 (1.775) and 20 units wide, so it covers both the
        // scene view at x 0 and the menu view at x 3.55; it starts inactive, which is half of
        // IsIdle.
        fade.RaycastBlock = Obj("RaycastBlock", fade.gameObject, MenuX / 2, 0, -9.5f, false);
        Box(fade.RaycastBlock, 20, 10);
        Holder.Fade = fade;

        // Hidden at the top left (-1.6, 0.85) of the scene view; a tap calls Holder.OnReturnClick.
        ReturnButton = Obj("ReturnButton", Root, -1.6f, 0.85f, -8, false);
        Button(ReturnButton, Holder.OnReturnClick);
        Holder.ReturnButton = ReturnButton;
    }

    void CreateStartScreen()
    {
        var play = Obj("PlayButton", Menu, 0, -0.5f, -1);
        // The curve's origin is the button's rest point (0, -0.5, -1), read before load, and its
        // target is y -2, below the start view.
        Holder.PlayButton = Curve(play, play.transform.position, new Vector3(0, -2, -1));
        Holder.PlayButtonAnimator = play.AddComponent<Animator>();
        PlayButton = Button(play, Holder.OnPlayClick);

        var left = Obj("LeftButtons", Menu, -1.4f, 0.8f, -1);
        // The left group's curve moves it from x -1.4 out to -2.5, and the right group mirrors
        // this from 1.4 to 2.5; buttons parented inside a group move with it.
        Holder.LeftButtons = Curve(left, left.transform.position, new Vector3(-2.5f, 0.8f, -1));
        ExitButton = Button(Obj("Exit", left), GameManager.Exit);
        // Exit, Rate and Website sit 0.4 apart inside LeftButtons, at local x 0, 0.4 and 0.8.
        var rate = Obj("Rate", left, 0.4f).AddComponent<Rate>();
        RateButton = Button(rate.gameObject, rate.RateUs);
        var site = Obj("Website", left, 0.8f).AddComponent<OpenURL>();
        WebsiteButton = Button(site.gameObject, site.Open);

        var right = Obj("RightButtons", Menu, 1.4f, 0.8f, -1);
        Holder.RightButtons = Curve(right, right.transform.position, new Vector3(2.5f, 0.8f, -1));
    }

    // Menu buttons rest at Target, hidden, until the menu shows them at Origin.
    AnimationCurveBehaviour MenuButton(string name, float x, float y, float hiddenY)
    {
        // The object starts at hiddenY, where Target puts it; for example, ShopButton starts at
        // (5.05, -1.5) and shows at y -0.8.
        var go = Obj(name, Menu, MenuX + x, hiddenY, -1);
        return Curve(go, new Vector3(MenuX + x, y, -1), new Vector3(MenuX + x, hiddenY, -1));
    }

    void CreateMenu()
    {
        // Return-to-start and the coins display hide upward at y 1.5, and the shop button hides
        // downward at -1.5.
        Holder.ReturnToStartButton = MenuButton("ReturnToStartButton", -1.5f, 0.8f, 1.5f);
        ReturnToStartButton = Button(Holder.ReturnToStartButton.gameObject, Holder.OnReturnToStartClick);
        Holder.ShopButton = MenuButton("ShopButton", 1.5f, -0.8f, -1.5f);
        Holder.SceneCoins = MenuButton("SceneCoins", 1.4f, 0.85f, 1.5f);
        Holder.StartSceneButton = Obj("StartSceneButton", Menu, MenuX, 0.85f, -1);
        // Same x and y as the coins display (MenuX + 1.4, 0.85), but at z -6.
        Holder.CoinsMovePosition = Obj("CoinsMovePosition", Menu, MenuX + 1.4f, 0.85f, -6).transform;

        // A single coin object under Root, inactive and tagged Coin; its curve starts with both
        // ends at zero, lasts 1 second and leaves input unblocked.
        var coin = Obj("Coin", Root, active: false);
        coin.tag = "Coin";
        Renderer(coin);
        Holder.Coin = Curve(coin, Vector3.zero, Vector3.zero, 1);
        Holder.Coin.IsBlockInput = false;

        var holder = Obj("BasketHolder", Menu, MenuX, -2, -3);
        // The menu basket starts inactive under its holder at (MenuX, -2, -3), and Parent keeps
        // that holder's transform.
        Basket = Add<MenuBasket>(holder, "MenuBasket", active: false);
        Basket.MoveScript = Mover(Basket.gameObject, Vector3.zero);
        Basket.Parent = holder.transform;
        Basket.IsDisableOnReset = true;
        Holder.Basket = Basket;
    }

    // A mini-game scene and its menu character, who walks in and offers it; a tap on the
    // character's cloud opens it.
    public SceneHolderItem AddScene(ShopItemType type, GameObject scene)
    {
        // Each added scene gets its own inactive character, and all of them start at the same
        // spot, x MenuX - 2.5.
        var character = Add<Character>(Menu, type + "Character", MenuX - 2.5f, -0.3f, -2, false);
        character.CharacterAnimator = character.gameObject.AddComponent<Animator>();
        character.MoveScript = Mover(character.gameObject, Vector3.zero);
        character.MoveScript.OnMoveDone.AddPersistentListener(character.OnMoveDone);
        character.Cloud = Obj("Cloud", character.gameObject, 0, 0.4f, -0.5f, false);
        // A tap on the cloud calls Holder.OpenScene; its tap area is 0.4 by 0.3, larger than the
        // default 0.3 by 0.2.
        Button(character.Cloud, Holder.OpenScene, 0.4f, 0.3f);
        // Start and NextLevel coincide at x 1.05 (MenuX - 2.5), StartLevel is at 4.05 and End at
        // 6.05, all at y -0.3 and z -2, so a character crosses the menu view from left to right.
        character.StartPosition = new Vector3(MenuX - 2.5f, -0.3f, -2);
        character.NextLevelPosition = character.StartPosition;
        character.StartLevelPosition = new Vector3(MenuX + 0.5f, -0.3f, -2);
        character.EndPosition = new Vector3(MenuX + 2.5f, -0.3f, -2);
        character.BasketPosition = Obj("BasketPosition", character.gameObject, -0.2f, -0.1f).transform;
        character.CoinParticles = Add<ParticleSystem>(character.gameObject, "CoinParticles", active: false);
        character.StartMoveSound = "CharacterWalk";
        character.EndMoveSound = "CharacterStop";
        character.IsDisableOnReset = true;

        // Each scene type adds one hidden produce object to the menu basket, matched to the scene
        // by Type.
        Basket.ContentItems.Add(new BaksetItem { Type = type, Content = Obj(type + "Produce", Basket.gameObject, active: false) });
        var item = new SceneHolderItem { Type = type, Scene = scene, Character = character };
        // Holder.Scenes keeps the order of the AddScene calls.
        Holder.Scenes.Add(item);
        return item;
    }

    void CreateShop()
    {
        var shop = Add<ShopManager>(Root, "Shop");
        Shop = shop;
        Holder.ShopManager = shop;
        shop.SceneHolder = Holder;
        shop.Parent = shop.transform;
        // The shop window rests at y 2.5, above the menu view, and its curve brings it down to y
        // 0.
        var window = Obj("Window", shop.gameObject, MenuX, 2.5f, -6);
        shop.Shop = Curve(window, new Vector3(MenuX, 2.5f, -6), new Vector3(MenuX, 0, -6));
        // The dim background's only Disolve sprite is a renderer named after its object.
        shop.Background = Obj("Dim", shop.gameObject, 0, 0, -5.5f).AddComponent<Disolve>();
        shop.Background.Sprites = new[] { Renderer(shop.Background.gameObject) };
        shop.CurrentCoinsText = Add<TextMesh>(window, "Coins", 0.9f, 0.8f);
        shop.MainSceneCoinsText = Obj("Text", Holder.SceneCoins.gameObject).AddComponent<TextMesh>();
        // The lambda reads Farm when tapped, not now, so it works although CreateFarm runs after
        // this.
        CoinsButton = Button(Holder.SceneCoins.gameObject, () => Farm.OnCoinsClick());
        Button(Obj("Close", window, 1.3f, 0.8f), shop.Close);

        shop.ShopScroll = Add<ShopScroll>(window, "Pages");
        Box(shop.ShopScroll.gameObject, 2.5f, 1.2f);
        shop.Container = shop.ShopScroll.transform;
        // Three pages 2.5 apart, matching the 2.5-wide scroll area: local x 0, 2.5 and 5.
        for (int i = 0; i < 3; i++) shop.Contents.Add(Obj("Page" + i, shop.ShopScroll.gameObject, 2.5f * i).transform);
        // Page 0 holds both coin offers, at x -0.5 and 0.5; the 5-coin one carries the rewarded
        // identifier.
        AddShopItem(0, ShopItemType.Coin, 5, Enums.BuyMoney.buymoney_Rewarded, -0.5f);
        AddShopItem(0, ShopItemType.Coin, 10, Enums.BuyMoney.buymoney_10, 0.5f);
        // The fence is the only item marked permanent.
        AddShopItem(1, ShopItemType.Fence, 20, Enums.BuyMoney.buymoney_10, 0).IsPermanent = true;
        AddShopItem(2, ShopItemType.Carrot, 10, Enums.BuyMoney.buymoney_5, 0);

        var buyCoins = Obj("BuyCoins", shop.gameObject, MenuX, -2.5f, -6.5f);
        // The buy-coins screen rests below at y -2.5 and slides up to 0, in front of the shop
        // window (z -6.5 against -6).
        shop.BuyCoinsScreen = Curve(buyCoins, new Vector3(MenuX, -2.5f, -6.5f), new Vector3(MenuX, 0, -6.5f));
        shop.BuyCoinsScreenBackground = Obj("BuyCoinsDim", shop.gameObject, 0, 0, -6.2f).AddComponent<Disolve>();
        shop.BuyCoinsScreenBackground.Sprites = new[] { Renderer(shop.BuyCoinsScreenBackground.gameObject) };
    }

    ShopItem AddShopItem(int page, ShopItemType type, int cost, Enums.BuyMoney identifier, float x)
    {
        // page must be below Shop.Contents.Count (3); the name joins type and cost, so the two
        // coin offers become CoinItem5 and CoinItem10.
        var item = Add<ShopItem>(Shop.Contents[page].gameObject, type + "Item" + cost, x, -0.2f, -0.1f);
        item.ShopManager = Shop;
        item.Type = type;
        item.ItemCost = cost;
        item.s_identifier = identifier;
        item.Text = item.gameObject.AddComponent<TextMesh>();
        item.Button = Obj("Buy", item.gameObject, 0, -0.2f);
        Button(item.Button, item.OnClick);
        ShopItems.Add(item);
        return item;
    }

    void CreateFarm()
    {
        Farm = Add<FarmManager>(Menu, "Farm", MenuX, 0, -0.5f);
        Farm.SceneHolder = Holder;
        Holder.FarmManager = Farm;
        Farm.ShopManager = Shop;
        Shop.FarmManager = Farm;
        // The shop button's renderer gets a sprite named after its object, and Farm also keeps
        // that sprite as ShopSprite.
        Farm.ShopButtonSpriteRenderer = Renderer(Holder.ShopButton.gameObject);
        Farm.ShopSprite = Farm.ShopButtonSpriteRenderer.sprite;
        Farm.BearSprite = Sprite("Bear");
        ShopButton = Button(Holder.ShopButton.gameObject, Farm.OnShopClick);
        // The sparkle particle object lives under the inactive Assets and is handed to Farm as
        // ParticlePrefab.
        var sparkle = Obj("Sparkle", Assets);
        sparkle.tag = "Sparkle";
        sparkle.AddComponent<ParticleSystem>();
        Farm.ParticlePrefab = sparkle.transform;

        // Items line up in enum order from x -1.2 in steps of 0.6: Fence -1.2, Hay -0.6, House 0,
        // Road 0.6, Background 1.2, relative to the farm at MenuX.
        float x = -1.2f;
        foreach (FarmItemType type in Enum.GetValues(typeof(FarmItemType)))
        {
            var look = Obj(type.ToString(), Farm.gameObject, x, -0.6f);
            var icon = Obj(type + "Icon", look, 0, 0.3f, -1, false);
            // The curve raises the icon 0.2 from its world position before load; for Fence that is
            // (2.35, -0.3, -1.5) to (2.35, -0.1, -1.5).
            Curve(icon, icon.transform.position, icon.transform.position + new Vector3(0, 0.2f));
            icon.AddComponent<LineRenderer>();
            // Each item holds two sprites, plain then painted; its particles appear at its own
            // look object.
            Farm.FarmItems.Add(new FarmItem
            {
                Type = type,
                SpriteRenderer = Renderer(look),
                Sprites = new List<Sprite> { Sprite(type + "Plain"), Sprite(type + "Painted") },
                ParticlesPositions = new[] { look.transform },
                Icon = Sprite(type + "Icon"),
                IconSpriteRenderer = Renderer(icon)
            });
            x += 0.6f;
        }
    }
}
