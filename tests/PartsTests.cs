/*
 * Unit-tests standalone behaviours outside any full scene: spawners and a bubble pool, borders at
 * the screen edges, the frame-time label, and the wiring of taps, timers and progress. Each test
 * builds an inactive root, sets up components directly, then turns it on with Load or by opening a
 * scene so the components start, and moves time with Engine.Step, Run and RunUntil. Set writes
 * private fields by reflection for settings that are not public, and Children finds copies a
 * spawner made under itself by their (Clone) suffix.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static SceneKit;

public class PartsTests : GameTest
{
    /// <summary>
    /// Finds only non-public instance fields declared on the object's own type; a missing name
    /// leaves GetField returning null, so SetValue throws.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

    /// <summary>
    /// Looks at direct children only, matching the prefab name plus (Clone).
    /// </summary>
    static Transform[] Children(Component parent, string name) =>
        parent.transform.Cast<Transform>().Where(t => t.name == name + "(Clone)").ToArray();

    [Fact]
    public void SpawnersFillTheirPlacesAndThePoolReusesTheBubbles()
    {
        var root = Obj("Scene", null, active: false);
        var assets = Obj("Assets", root, active: false);
        var items = Add<ItemSpawner>(root, "Items", 0.5f, 0.5f);
        // Three items for three positions, one spawned at load and one more every 1.5 seconds.
        items.Count = 3;
        items.Prefab = Obj("Item", assets);
        items.SpawnParticles = Add<ParticleSystem>(assets, "Sparkle").gameObject;
        items.Positions.AddRange(new[] { -1, 0, 1 }.Select(x => new Vector3(x, 0)));
        var grid = Add<GridSpawner>(root, "Grid", 5, 5);
        grid.spawnTransform = Obj("Flower", assets).transform;
        grid.spacing = 1;
        grid.minSpacing = 0.6f;
        grid.numColumns = 4;
        var garden = Add<GardenGenerator>(root, "Garden");
        var hex = garden.gameObject.AddComponent<HexGrid>();
        hex.X = hex.Y = 3;
        hex.BottomLeft = new Vector3(-1, -1);
        garden.Prefab = Obj("Bush", assets);
        garden.Count = 5;
        var bubble = Add<Bubble>(assets, "Bubble");
        bubble.SpriteRenderer = Renderer(bubble.gameObject);
        bubble.Sprites = new[] { Sprite("Small"), Sprite("Big") };
        bubble.MinSpeed = bubble.MaxSpeed = 1;
        Box(bubble.gameObject);
        var bubbles = Add<BubbleSpawner>(root, "Bubbles", active: false);
        bubbles.BubblePrefab = bubble;
        bubbles.MinSpawnTime = bubbles.MaxSpawnTime = 1.5f;
        Box(Obj("Surface", root, 0, 0.5f)).tag = "Destroy";
        Load(root);

        Assert.Single(Children(items, "Item"));
        Engine.Run(1.5f);
        Assert.Equal(2, Children(items, "Item").Length);
        // One sparkle copy exists after the two spawns.
        Assert.Single(Children(items, "Sparkle"));
        Engine.Run(2);
        Assert.Equal(new[] { -1f, 0, 1 }, Children(items, "Item").Select(t => t.position.x).OrderBy(x => x));
        // A spawn past the three positions lands on the spawner itself, (0.5, 0.5), at z -3.
        items.SpawnNext();
        Assert.Equal(new Vector3(0.5f, 0.5f, -3), Children(items, "Item").Last().position);
        items.Reset();
        Engine.Step();
        Assert.Equal(0, items.transform.childCount);

        // A round patch of 11 of the 4x4 cells around (2,2), each jittered at most 0.2.
        var flowers = grid.transform.Cast<Transform>().ToList();
        Assert.Equal(11, flowers.Count);
        // The bound of 2 + 0.29 allows for a 0.2 jitter on both axes, about 0.283 along the
        // diagonal.
        Assert.All(flowers, t => Assert.True(Vector2.Distance(t.position, new Vector2(2, 2)) <= 2 + 0.29f));
        // Raising update rebuilds the grid: the flag is cleared, the count stays 11, and no
        // earlier flower is kept.
        grid.update = true;
        Engine.Step(2);
        Assert.False(grid.update);
        Assert.Equal(11, grid.transform.childCount);
        Assert.Empty(grid.transform.Cast<Transform>().Intersect(flowers));

        garden.Generate();
        var bushes = Children(garden, "Bush");
        Assert.Equal(5, bushes.Length);
        // Intersect counts distinct matches, so 5 means the bushes sit on 5 different cells of the
        // 3 by 3 hex grid.
        Assert.Equal(5, bushes.Select(t => t.position).Intersect(hex.GenerateGrid()).Count());
        Assert.Equal(hex.BottomLeft, hex.GenerateGrid()[0]);

        bubbles.gameObject.SetActive(true);
        var first = bubbles.transform.GetChild(0);
        Engine.Run(1);
        // With both spawn times at 1.5, the first bubble is made at once and rises at speed 1.
        Assert.True(first.position.y > 0);
        // Touching the Destroy-tagged surface at y 0.5 hides the bubble; it then comes back below
        // -0.9 as the same object, and a single child shows the pool reuses it.
        Assert.True(Engine.RunUntil(() => !first.gameObject.activeSelf, 1));
        Assert.True(Engine.RunUntil(() => first.gameObject.activeSelf, 1));
        Assert.Equal(1, bubbles.transform.childCount);
        Assert.True(first.position.y < -0.9f);
    }

    [Fact]
    public void BordersSitAtTheScreenEdgesMeasuredOnce()
    {
        // PositionX is static, so it is reset here to make this test measure the screen again.
        BorderFit.PositionX = 0;
        Screen.width = 2400;
        var root = Obj("Scene", null, active: false);
        var camera = Add<Camera>(root, "Main Camera", 0, 0, -10);
        camera.tag = "MainCamera";
        camera.orthographicSize = 1;
        var left = Add<BorderFit>(root, "Left", 0, 0.5f, -1);
        var right = Add<BorderFit>(root, "Right", 0, -0.5f, -1);
        Set(right, "Anchor", TextAnchor.MiddleRight);
        var next = Add<BorderFit>(root, "Next");
        next.Multiplier = 2;
        var autoLeft = Add<BorderAuto>(root, "AutoLeft");
        Set(autoLeft, "m_isLeft", true);
        Set(autoLeft, "m_addPosX", 0.1f);
        var autoRight = Add<BorderAuto>(root, "AutoRight");
        Load(root);
        Engine.Step();

        // 2400 / 1080 is about 2.222, so Left goes to x -2.222 and Right to 2.222, each keeping
        // its y and z.
        float edge = 2400 / 1080f;
        Assert.Equal(new Vector3(-edge, 0.5f, -1), left.transform.position);
        Assert.Equal(new Vector3(edge, -0.5f, -1), right.transform.position);
        // With Multiplier 2, Next is expected at -2.222 + 1.78, about -0.442, and ScreenDifference
        // at 2.222 / 1.78, about 1.248.
        Assert.Equal(-edge + 1.78f, next.transform.position.x, 4);
        Assert.Equal(edge / 1.78f, GeneralSettings.ScreenDifference, 4);
        Assert.Equal(-edge + 0.1f, autoLeft.transform.position.x, 4);
        Assert.Equal(edge, autoRight.transform.position.x, 4);
        Screen.width = 1920;
        // After the width changes to 1920, a new border still uses the first measurement of
        // -2.222.
        Assert.Equal(-edge, Add<BorderFit>(root, "Later").transform.position.x, 4);
    }

    [Fact]
    public void TheFrameRateLabelShowsTheAveragedFrameTime()
    {
        var root = Obj("Scene", null, active: false);
        Add<MobileUtilsScript>(root, "Utils");
        Load(root);
        Engine.Step();
        // 1000 / 2 ms gives 500 fps on the first frame; after 3 seconds the average has moved to
        // 20 ms, 1000 / 20 = 50 fps.
        Assert.Equal("2.0 ms (500 fps)", Assert.Single(GUI.DrawnThisFrame).Text);
        Engine.Run(3);
        Assert.Equal("20.0 ms (50 fps)", Assert.Single(GUI.DrawnThisFrame).Text);
    }

    [Fact]
    public void TapsAndTimersFireAsWiredAndNothingWhileInputIsBlocked()
    {
        EggsScene eggs = null;
        var main = MainScene.Build(m => eggs = EggsScene.Build(m));
        var fired = new List<object>();
        var root = eggs.Manager.gameObject;
        var smoke = Add<ParticleSystem>(main.Assets, "Smoke", 0, 0, -6);
        smoke.tag = "Smoke";
        // Each enemy's button also adds one progress point to the eggs manager.
        Enemy Enemy(float x, bool active)
        {
            var enemy = Add<Enemy>(root, "Enemy", x, -0.75f, -2, active);
            enemy.DeathParticles = smoke.transform;
            Button(enemy.gameObject, enemy.OnClick).MouseDown.AddPersistentListener(eggs.Manager.UpdateProgress);
            return enemy;
        }
        var crow = Enemy(-1.2f, false);
        var rock = Enemy(-0.6f, true);
        rock.IsDestroyOnClick = true;
        var wait = crow.gameObject.AddComponent<Wait>();
        wait.StartOnEnable = true;
        wait.WaitTime = 1;
        wait.OnExecute.AddPersistentListener(() => fired.Add("waited"));
        // The two watchers fire 0.5 seconds after progress reaches 0 and 1; each turns the crow on
        // and reports Vector3.up times its index.
        for (int i = 0; i < 2; i++)
        {
            var bring = Add<OnProgressUpdate>(root, "Bring");
            bring.SceneManager = eggs.Manager;
            bring.Progress = i;
            bring.Delay = 0.5f;
            bring.Vector = Vector3.up * i;
            bring.InvokeEvent.AddPersistentListener(crow.gameObject, g => g.SetActive(true));
            bring.Vector3Event.AddPersistentListener(v => fired.Add(v));
        }

        var stone = Add<Destroy>(root, "Stone");
        stone.DestroyOnProgress = 2;
        stone.DestroyParticles = smoke.transform;
        var leaf = Add<Destroy>(root, "Leaf");
        leaf.IsDisable = true;
        var button = Button(Obj("Button", root, 0.6f, -0.75f, -2), () => fired.Add("down"));
        button.MouseDownWithData.AddPersistentListener(d => fired.Add("data"));
        button.Events.AddRange(new[] { 0, 0.5f }.Select(t => new MouseDownEventHandler { WaitForSeconds = t, Event = new UnityEvent() }));
        button.Events[0].Event.AddPersistentListener(stone.UpdateProgress);
        button.Events[0].Event.AddPersistentListener(leaf.UpdateProgress);
        button.Events[1].Event.AddPersistentListener(() => fired.Add("late"));
        Button(Obj("Always", root, 0, -0.85f, -2), () => fired.Add("always")).IsIgnoreInputBlock = true;
        var pad = Add<Vector3MouseBehaviour>(root, "Pad", 1.2f, -0.75f, -2);
        Box(pad.gameObject);
        pad.Events = new[] { 1, 2 }.Select(i => new Vector3EventHandler { Value = Vector3.right * i, WaitForSeconds = i - 1, Event = new Vector3Event() }).ToArray();
        foreach (var e in pad.Events) e.Event.AddPersistentListener(v => fired.Add(v));
        var bar = eggs.Manager.ProgressBar;
        main.Holder.OpenScene();
        Assert.True(Engine.RunUntil(() => eggs.Worms.transform.childCount == 1, 5));
        // 0.48 seconds is just short of the 0.5 delay; the next frame passes it.
        Engine.Run(0.48f);
        Assert.False(crow.gameObject.activeSelf);
        Engine.Step();
        Assert.True(crow.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, 0.9f, -4), bar.transform.position);
        Engine.Run(1);

        Tap(crow);
        Assert.False(crow.gameObject.activeSelf);
        Assert.Equal(new Vector3(-1.2f, -0.75f, -6), Assert.Single(GameObject.FindGameObjectsWithTag("Smoke")).transform.position);
        // One crow tap fills a quarter of the bar.
        Assert.Equal(0.25f, bar.MaskTransform.localScale.x);
        Engine.Run(0.5f);
        // The progress 1 watcher has turned the crow back on, so the second tap counts; with the
        // rock that makes progress 3.
        Tap(crow);
        Tap(rock);
        Engine.Run(1.5f);
        Assert.True(rock == null);
        Assert.Equal(3, eggs.Manager.Stages[0].CurrentProgress);

        // Events[0] fires at once: the leaf hides, and the stone waits for its second press, which
        // is DestroyOnProgress 2.
        Tap(button);
        Engine.Run(0.5f);
        Assert.False(leaf.gameObject.activeSelf);
        Assert.True(stone != null);
        Tap(button);
        Tap(pad);
        Engine.Run(1);
        Assert.True(stone == null);
        // While input is blocked the button and the pad do nothing; only the button set to ignore
        // the block fires.
        GameManager.BlockInput();
        Tap(button);
        Tap(pad);
        Tap(new Vector3(0, -0.85f));
        Engine.Run(1);
        // On the second press, down and data fire at once, the pad's Vector3.right at 0 seconds,
        // late at 0.5 and Vector3.right * 2 at 1.
        Assert.Equal(new object[] { Vector3.zero, "waited", Vector3.up, "down", "data", "late", "down", "data",
            Vector3.right, "late", Vector3.right * 2, "always" }, fired);

        // A value of 1.5 is clamped to a full bar.
        bar.SetProgress(1.5f);
        Assert.Equal(1, bar.MaskTransform.localScale.x);
        bar.Hide();
        Engine.Run(0.5f);
        Assert.Equal(new Vector3(0, 1.3f, -4), bar.transform.position);
        // Resets the mask to 0 and hides the bar.
        bar.ResetToDefault();
        Assert.Equal(0, bar.MaskTransform.localScale.x);
        Assert.False(bar.gameObject.activeSelf);
    }
}
