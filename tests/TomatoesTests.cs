/*
 * Builds the Tomatoes scene by hand and plays it through five stages. They are digging three holes
 * with a shovel, sowing, watering with the hose, putting caterpillars in the jar and basketing the
 * three tomatoes. The shovel, seed item and hose are hand items parented under the trash holder,
 * and the test reaches each by pressing at Rest. Build stores the manager in _m so Progress and
 * the test body can read stages after MainScene.Build returns. Glide moves a held pointer over ten
 * frames so a drag passes through the points between its ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static SceneKit;

public class TomatoesTests : GameTest
{
    // Where the hand holds out its items (their sprite heights cancel its offsets).
    static readonly Vector3 Rest = new Vector3(1.4f, 0.6f, -2);
    TomatoesSceneManager _m;

    // The Tomatoes scene as its inspector would join it.
    void Build(MainScene main)
    {
        var root = Obj("TomatoesScene", main.Root, active: false);
        var m = _m = root.AddComponent<TomatoesSceneManager>();
        m.SceneHolder = main.Holder;
        // One stage per step of the level, in the order the test plays them.
        m.Stages = new[] { 4, 3, 3, 8, 3 }.Select(n => new SceneStage { ProgressToDone = n }).ToList();
        m.Character = Obj("Character", root, active: false);
        m.Rays = Obj("Rays", root, active: false);
        m.SunRays = Obj("SunRays", root, active: false);
        m.ProgressBar = AddProgressBar(root);
        var trash = m.TrashHolder = Obj("Trash", root).transform;
        m.Basket = AddBasket(root, m, new Vector3(2.5f, -0.58f, -2.47f), new Vector3(3, -0.58f, -2.47f)).Reset;
        var particles = Obj("Particles", root, active: false).transform;

        var hand = m.Hand = SceneParts.AddHand(root, Rest.x, Rest.y, Rest.z);

        // The shovel keeps its collider while dragged and switches its drag state at drag begin
        // and end. Its Mover targets Rest.
        var drag = Item(root, "Shovel", 0.4f, trash);
        var shovel = drag.gameObject.AddComponent<Shovel>();
        shovel.DragBehaviour = drag;
        drag.DisableCollider = false;
        drag.OnBeginDragEvent.AddPersistentListener(shovel, s => s.Drag(true));
        drag.OnEndDragEvent.AddPersistentListener(shovel, s => s.Drag(false));
        shovel.Collider2D = drag.GetComponent<Collider2D>();
        shovel.Animator = drag.gameObject.AddComponent<Animator>();
        shovel.MoveScript = Mover(drag.gameObject, Rest);
        shovel.EarthHint = new GameObject[0];
        shovel.Dropzones = new List<ShovelDropzone>();
        m.HandItem = drag.gameObject;
        // The seed item destroys itself on a successful drop. It and the hose start inactive
        // because they have a parent.
        m.HandItem2 = Item(root, "SeedItem", 0.8f, trash, true).gameObject;
        m.HandItem3 = Item(root, "Hose", 0.4f, trash).gameObject;
        // The hose carries a small child box tagged Water.
        Box(Obj("Water", m.HandItem3), 0.1f, 0.1f).tag = "Water";

        m.Holes = new TomatoesHole[3];
        for (int i = 0; i < 3; i++)
        {
            var h = m.Holes[i] = Add<TomatoesHole>(root, "Hole" + i, -1 + i, -0.3f, -1);
            var go = h.gameObject;
            go.tag = "Hole";
            h.SceneManager = m;
            h.Particles = particles;
            h.Collider2D = Box(go, 0.3f, 0.2f);
            h.HoleEarthHolder = Obj("HoleEarth", go);
            h.HoleEarthDisolve = Dissolve(Obj("Fill", go));
            h.EarthHolder = Dissolve(Obj("Pile", go, active: false));
            h.Earth = new[] { Obj("Earth", h.EarthHolder.gameObject, active: false) };
            var earth = Obj("EarthZone", go, 0, 0.5f, -0.1f);
            earth.tag = "Earth";
            h.EarthCollider2D = Box(earth, 0.3f, 0.2f);
            h.GroundDropzone = earth.AddComponent<Dropzone>();
            h.GroundDropzone.OnDropEvent.AddPersistentListener(h.OnThrow);
            // Each hole adds its earth zone to the shovel's dropzones, with a point offset 0.2 on
            // every axis. Each hole also subscribes its own OnDig to the shovel's dig-done event.
            shovel.Dropzones.Add(new ShovelDropzone { Dropzone = earth, Position = earth.transform.position + Vector3.one * 0.2f });
            shovel.OnDigDoneWithGameObject.AddPersistentListener(h.OnDig);
            h.DigShovel = Obj("DigShovel", go, active: false);
            var seedZone = Obj("SeedZone", go, 0, 0, -0.5f, false);
            Box(seedZone, 0.3f, 0.2f);
            h.SeedDropzone = seedZone.AddComponent<Dropzone>();
            h.SeedDropzone.OnDropEvent.AddPersistentListener(h.OnDrop);
            // The seed zone hides itself after a drop, so each hole takes one seed.
            h.SeedDropzone.OnDropEvent.AddPersistentListener(seedZone, g => g.SetActive(false));
            h.Seed = Obj("Seed", go, active: false);
            h.Bush = Obj("Bush", go, active: false);
            h.BushAnimator = Add<Animator>(go, "BushGrow", active: false);
        }

        var jar = Obj("Jar", root, -2.2f, -0.626f, -3.35f);
        m.Jar = jar.AddComponent<Reset>();
        m.Jar.IsDisableOnReset = true;
        m.Jar.Parent = root.transform;
        Mover(jar, Vector3.zero);
        Box(jar, 0.3f, 0.3f);
        jar.AddComponent<Dropzone>().OnDropEvent.AddPersistentListener(m.UpdateProgress);
        // Seven jar slots; the test expects slot i to show after the i-th caterpillar is dropped.
        m.JarCaterpillars = Enumerable.Range(0, 7).Select(i => Obj("InJar" + i, jar, active: false)).ToList();
        var spawner = m.CatterpillarSpawner = Add<ItemSpawner>(root, "Caterpillars");
        spawner.enabled = false;
        // Seven spawn points 0.4 apart, from x -1.2 to -1.2 + 6 × 0.4 = 1.2.
        spawner.Positions = Enumerable.Range(0, 7).Select(i => new Vector3(-1.2f + 0.4f * i, 0)).ToList();
        spawner.Prefab = Item(root, "Caterpillar", 0.15f, null, true).gameObject;

        // One tomato per hole, 0.4 above it, with its collider off at build.
        m.Tomatoes = m.Holes.Select(h =>
        {
            var go = Item(root, "Tomato", 0.2f, null).gameObject;
            go.transform.position = h.transform.position + new Vector3(0, 0.4f, -0.5f);
            var t = go.AddComponent<Apple>();
            t.Disolve = Dissolve(go);
            t.ScaleScript = go.AddComponent<Scale>();
            t.Collider2D = go.GetComponent<Collider2D>();
            t.Collider2D.enabled = false;
            return t;
        }).ToArray();
        main.AddScene(ShopItemType.Tomatoes, root);
    }

    // A hand item or prefab (inactive), or a tomato; a dropped seed or caterpillar is removed.
    static DragBehaviour Item(GameObject root, string name, float height, Transform parent, bool destroyOnDrop = false)
    {
        // Items with a parent or destroyOnDrop start inactive. The shovel (trash parent) and the
        // caterpillar prefab (destroyOnDrop) are inactive, while a tomato (no parent, kept) starts
        // active.
        var go = Obj(name, root, active: parent == null && !destroyOnDrop);
        Renderer(go).sprite = Sprite(name, 0.2f, height);
        Box(go, 0.2f, 0.2f);
        var drag = go.AddComponent<DragBehaviour>();
        drag.IsReturnOnFail = true;
        drag.ClearParent = false;
        drag.Parent = parent;
        if (destroyOnDrop) drag.OnSccessfullDropEvent.AddPersistentListener(go.AddComponent<Destroy>().DestroyObject);
        return drag;
    }

    static Disolve Dissolve(GameObject go)
    {
        var d = go.AddComponent<Disolve>();
        d.Sprites = new SpriteRenderer[0];
        return d;
    }

    // Moves the held pointer in ten frames.
    static void Glide(Vector3 from, Vector3 to)
    {
        for (int s = 1; s <= 10; s++)
        {
            // Frame s reaches s/10 of the way, so the first frame is already a tenth along and the
            // tenth lands exactly on to.
            EventSystem.PointerMove(ToScreen(Vector3.Lerp(from, to, s / 10f)));
            Engine.Step();
        }
    }

    int Progress(int stage) => _m.Stages[stage].CurrentProgress;

    [Fact]
    public void DigSowWaterCatchCaterpillarsAndBasketTheTomatoesToLevelDone()
    {
        var main = MainScene.Build(Build);
        main.Holder.OpenScene();

        // Swept across the holes not dug yet, the shovel digs only the one it stays on.
        var side = new Vector3(1.6f, -0.3f, 0);
        for (int i = 0; i < 3; i++)
        {
            Shovel shovel = null;
            // Each dig waits until a Shovel exists and is parked back at Rest.
            Assert.True(Engine.RunUntil(() => main.IsIdle && (shovel = Object.FindObjectOfType<Shovel>()) && shovel.transform.position == Rest, 10));
            var hole = _m.Holes[i].transform.position;
            var earth = _m.Holes[i].GroundDropzone.transform.position;
            EventSystem.PointerDown(ToScreen(Rest));
            // Going out to (1.6, -0.3) first and then to the hole sweeps the shovel across holes
            // not yet dug.
            Glide(Rest, side);
            Glide(side, hole);
            Engine.Run(0.1f);
            shovel.Animator.Play("Dirt");
            Engine.Run(0.3f);
            // After Dirt plays only holes 0..i show their pile; for i = 1 the expected pattern is
            // true, true, false.
            Assert.Equal(_m.Holes.Select((h, j) => j <= i), _m.Holes.Select(h => h.EarthHolder.gameObject.activeSelf));
            Glide(hole, earth);
            EventSystem.PointerUp(ToScreen(earth));
            // Releasing over the earth zone throws the dirt, which is counted once per hole.
            Assert.True(Engine.RunUntil(() => Progress(0) == i + 1, 5));
            shovel.Animator.Play("Idle");
        }
        Assert.True(Engine.RunUntil(() => Progress(0) == 4, 10));

        for (int i = 0; i < 3; i++)
        {
            Assert.True(main.WaitIdle());
            Engine.Run(0.5f);
            // Sowing drags the seed item from Rest straight onto each hole.
            Drag(Rest, _m.Holes[i].transform.position);
            Assert.Equal(i + 1, Progress(1));
        }

        Assert.True(main.WaitIdle());
        Engine.Run(0.5f);
        // The hose is pressed once at Rest and held across all three bushes. Finish is played on
        // each bush animator so its watering counts.
        EventSystem.PointerDown(ToScreen(Rest));
        var from = Rest;
        for (int i = 0; i < 3; i++)
        {
            var bush = _m.Holes[i].BushAnimator;
            // The argument first passes the old from, then the assignment moves from to this bush
            // for the next leg.
            Glide(from, from = bush.transform.position);
            Engine.Run(0.1f);
            bush.Play("Finish");
            Engine.Run(0.1f);
            Assert.Equal(i + 1, Progress(2));
        }
        EventSystem.PointerUp(ToScreen(from));

        var spawner = _m.CatterpillarSpawner.transform;
        for (int i = 0; i < 7; i++)
        {
            Assert.True(Engine.RunUntil(() => main.IsIdle && spawner.childCount > 0, 5));
            // Spawned caterpillars are children of the spawner, and the first child is dragged
            // each time.
            Drag(spawner.GetChild(0), _m.Jar);
            Assert.Equal(i + 1, Progress(3));
            Assert.True(_m.JarCaterpillars[i].activeSelf);
        }
        Assert.True(Engine.RunUntil(() => _m.SunRays.activeSelf, 10));

        var basket = _m.Basket.transform;
        // The expected basket x scales 1.35 by GeneralSettings.ScreenDifference, and the wait
        // needs an exact match.
        var place = new Vector3(GeneralSettings.ScreenDifference * 1.35f, -0.58f, -2.47f);
        Assert.True(Engine.RunUntil(() => main.IsIdle && basket.position == place, 15));
        for (int i = 0; i < 3; i++)
        {
            // Each tomato adds one to stage 4 within a second of the drop.
            Drag(_m.Tomatoes[i], basket);
            Engine.Run(1);
            Assert.Equal(i + 1, Progress(4));
        }

        AssertLevelDone(main, _m.gameObject);
    }
}
