/*
 * Builds the Apples mini-game in code and plays the whole level through simulated pointer input.
 * The parts are a tree with its holes and earth, a shovel, a seed, fertilizer, a hose, sixteen
 * ladybirds and three apples, all wired to an ApplesSceneManager. Build stores that manager in M,
 * which Dropped, Pour and To read afterwards, so MainScene.Build must run Build before any of
 * those helpers. Down, To and Up share _at: Down sets it to the pressed item, To moves it and Up
 * releases wherever it was left, so they must be called in that order.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;
using static SceneKit;

public class ApplesTests : GameTest
{
    /// <summary>
    /// The point the shovel, fertilizer and hose move to when they leave. Once the seed is dropped,
    /// the test asserts the shovel sits exactly here.
    /// </summary>
    static readonly Vector3 Away = new Vector3(-2.5f, -0.8f, -4);
    ApplesSceneManager M;
    /// <summary>
    /// The pointer's current world position. To reads it as the start of each move, and Up releases
    /// at it.
    /// </summary>
    Vector3 _at;

    // The Apples scene as its scene file would join it.
    void Build(MainScene main)
    {
        var root = Obj("ApplesScene", main.Root, active: false);
        GameObject Hidden(string name) => Obj(name, root, active: false);
        var m = M = root.AddComponent<ApplesSceneManager>();
        m.SceneHolder = main.Holder;
        // The six progress targets are 3,1,1,1,16,3. The test checks stage 0 against the three
        // digs, stages 2 and 3 against the two pours and stage 4 against the sixteen ladybirds.
        m.Stages = new[] { 3, 1, 1, 1, 16, 3 }.Select(n => new SceneStage { ProgressToDone = n }).ToList();
        m.Character = Hidden("Character");
        m.Rays = Hidden("Rays");
        m.SunRays = Hidden("SunRays");
        m.ProgressBar = AddProgressBar(root);
        // Only the basket's Reset is kept. Before each apple drag, the test waits for the basket's
        // y to reach -0.58, the y of the second position given here.
        m.Basket = AddBasket(root, m, new Vector3(0, -2, -5), new Vector3(3, -0.58f, -5)).Reset;
        m.ShovelHolder = Obj("ShovelHolder", root).transform;

        m.Hand = SceneParts.AddHand(root, -1.2f, -0.6f, -4);

        var t = m.Tree = Add<Tree>(root, "Tree", 0.3f, 0.1f, -1);
        t.tag = "Fertilizer";
        t.SceneManager = m;
        t.Collider2D = Box(t.gameObject, 0.6f, 0.8f);
        t.TreeImage = Obj("TreeImage", t.gameObject, active: false);
        t.TreeAnimator = t.TreeImage.AddComponent<Animator>();
        t.FertilizerAnimator = Add<Animator>(t.gameObject, "FertilizerPile", 0, -0.4f, 0, false);
        t.Particles = Hidden("Particles").transform;
        t.DigShovel = Hidden("DigShovel");
        t.ShovelDropzone = Obj("Hole", root, 0.3f, -0.55f, -1.5f);
        t.ShovelDropzone.tag = "Hole";
        Box(t.ShovelDropzone, 0.3f);
        // Dropping on the seed zone calls OnSeedDrop. Dropping on the ground zone at x 1 calls
        // Throw.
        t.SeedDropzone = Zone(root, 0.3f, t.OnSeedDrop);
        var pile = t.GroundDropzone = Zone(root, 1, t.Throw);
        pile.tag = "Earth";
        pile.Type = DropzoneType.Hole;
        t.TreeEarthHolder = Add<Disolve>(root, "HoleEarth", 0.3f, -0.55f, -1.4f);
        t.EarthHolder = Add<Disolve>(pile.gameObject, "Earth");
        t.TreeEarth = Earth(t.TreeEarthHolder, true);
        t.Earth = Earth(t.EarthHolder, false);

        // The shovel's begin and end drags reach Shovel.Drag as true and false.
        var shovel = Offer<Shovel>(m, "Shovel", (x, drag) => x.Drag(drag));
        var item = m.HandItem = shovel.gameObject;
        shovel.DragBehaviour = item.GetComponent<DragBehaviour>();
        shovel.Collider2D = item.GetComponent<Collider2D>();
        shovel.Animator = item.AddComponent<Animator>();
        shovel.MoveScript = Mover(item, new Vector3(-1.2f, -0.8f, -4));
        shovel.EndMoveScript = Mover(item, Away);
        shovel.Dropzones.Add(new ShovelDropzone { Dropzone = pile.gameObject, Position = new Vector3(1, -0.45f, -3) });
        // Finishing a dig calls the tree's Dig.
        shovel.OnDigDone.AddPersistentListener(t.Dig);
        // The seed passes a null onDrag, so Draggable turns its collider off while it is dragged
        // and its drag listeners do nothing.
        m.HandItem2 = Offer<Transform>(m, "Seed", null).gameObject;

        var f = Offer<Fertilizer>(m, "Fertilizer", (x, drag) => x.Drag(drag));
        m.HandItem4 = f.gameObject;
        f.SceneManager = m;
        f.DragBehaviour = f.GetComponent<DragBehaviour>();
        f.Animation = Obj("Pour", f.gameObject, active: false);
        f.AnimationCurveBehaviour = Curve(f.gameObject, Vector3.zero, Vector3.back * 60, 0.3f, AnimationCurveType.Rotation);
        f.Move = Mover(f.gameObject, Away);

        Renderer(m.HandItem3 = Hidden("HoseInHand"));
        var hose = m.Hose = Add<Reset>(root, "Hose", -1.1f, -0.5f, -4);
        hose.IsDisableOnReset = true;
        hose.tag = "Water";
        Draggable(hose.gameObject, true);
        Mover(hose.gameObject, Away);

        // Ladybirds fly in from the sides onto their own spots; a tap sends one back.
        m.LadyBirds = Enumerable.Range(0, 16).Select(i =>
        {
            // Even ladybirds start at x -2.2 and odd ones at 2.2. Each is 0.1 lower and 0.01
            // nearer than the one before; for example i=5 starts at (2.2, 0.3, -3.05).
            var lady = Add<LadyBird>(root, "LadyBird", i % 2 * 4.4f - 2.2f, 0.8f - i * 0.1f, -3 - i * 0.01f);
            var go = lady.gameObject;
            lady.SceneManager = m;
            lady.Reset = go.AddComponent<Reset>();
            lady.Reset.IsDisableOnReset = true;
            // The targets form a 4×4 grid, with x = -0.15 + 0.3·(i%4) and y = -0.2 + 0.25·(i/4).
            // For example i=5 lands at (0.15, 0.05, -3.05), keeping its start z.
            lady.MoveScript = Mover(go, new Vector3(-0.15f + i % 4 * 0.3f, -0.2f + i / 4 * 0.25f, -3 - i * 0.01f));
            lady.MoveScript.IsMoveOnEnable = true;
            Button(go, lady.Return, 0.25f);
            // LadyBirds holds the Reset components. The test reaches each bird's Move through
            // GetComponent.
            return lady.Reset;
        }).ToArray();

        m.Apples = Enumerable.Range(0, 3).Select(i =>
        {
            // The apples sit at x 0.1, 0.3 and 0.5.
            var apple = Add<Apple>(root, "Apple", 0.1f + 0.2f * i, 0.35f, -2);
            var go = apple.gameObject;
            apple.Disolve = go.AddComponent<Disolve>();
            apple.ScaleScript = go.AddComponent<Scale>();
            Draggable(go, false);
            (apple.Collider2D = go.GetComponent<Collider2D>()).enabled = false;
            return apple;
        }).ToArray();

        main.AddScene(ShopItemType.Apple, root);
    }

    /// <summary>
    /// Three Earth children under the holder, all active or all inactive.
    /// </summary>
    static GameObject[] Earth(Component holder, bool active) => Enumerable.Range(0, 3).Select(i => Obj("Earth", holder.gameObject, active: active)).ToArray();

    /// <summary>
    /// Every dropzone sits at y -0.55, z -1.5, with a 0.3 box. Only x and the drop listener differ.
    /// </summary>
    static Dropzone Zone(GameObject root, float x, UnityAction onDrop)
    {
        var zone = Add<Dropzone>(root, "Dropzone", x, -0.55f, -1.5f);
        Box(zone.gameObject, 0.3f);
        zone.OnDropEvent.AddPersistentListener(onDrop);
        return zone;
    }

    // Items that act by their triggers keep their collider while dragged.
    static DragBehaviour Draggable(GameObject item, bool triggers)
    {
        Renderer(item);
        Box(item, 0.2f, 0.2f, false);
        var drag = item.AddComponent<DragBehaviour>();
        drag.IsReturnOnFail = true;
        drag.ClearParent = false;
        // The collider is turned off during a drag unless the item acts by its triggers.
        drag.DisableCollider = !triggers;
        return drag;
    }

    // An item the hand offers; it lands in the ShovelHolder when the hand lets go.
    static T Offer<T>(ApplesSceneManager m, string name, Action<T, bool> onDrag) where T : Component
    {
        // The item starts inactive under the manager. The drag's Parent is ShovelHolder, where
        // Dropped looks for it.
        var item = Obj(name, m.gameObject, active: false);
        var drag = Draggable(item, onDrag != null);
        drag.Parent = m.ShovelHolder;
        // An existing component is reused, so Offer<Transform> returns the item's own transform.
        var target = item.GetComponent<T>() ?? item.AddComponent<T>();
        // The ?. makes both listeners do nothing when onDrag is null.
        drag.OnBeginDragEvent.AddPersistentListener(target, x => onDrag?.Invoke(x, true));
        drag.OnEndDragEvent.AddPersistentListener(target, x => onDrag?.Invoke(x, false));
        return target;
    }

    /// <summary>
    /// Returns RunUntil's result and waits 10 s by default, so callers wrap it in Assert.True.
    /// </summary>
    static bool Until(Func<bool> condition, float seconds = 10) => Engine.RunUntil(condition, seconds);

    /// <summary>
    /// Waits until ShovelHolder has more than n children and the scene is idle, then returns child
    /// n. The test reads 0 as the shovel, 1 as the seed and 2 as the fertilizer.
    /// </summary>
    Transform Dropped(MainScene main, int n)
    {
        Assert.True(Until(() => M.ShovelHolder.childCount > n && main.IsIdle));
        return M.ShovelHolder.GetChild(n);
    }

    void Down(Component item) => EventSystem.PointerDown(ToScreen(_at = item.transform.position));

    // Moves the pointer toward target, or only until the game takes the item, then holds.
    void To(Component target, float hold = 1, Func<bool> taken = null)
    {
        var from = _at;
        // Lerps in tenths from the starting _at. If taken turns true after the 4th step, the
        // pointer stops 40% of the way and Up releases there.
        for (int i = 1; i <= 10 && (taken == null || !taken()); i++)
        {
            EventSystem.PointerMove(ToScreen(_at = Vector3.Lerp(from, target.transform.position, i / 10f)));
            Engine.Step();
        }
        // A hold of 0 returns as soon as the moves end.
        Engine.Run(hold);
    }

    void Up()
    {
        EventSystem.PointerUp(ToScreen(_at));
        Engine.Step();
    }

    // Holds the item over the tree till the host ends its animation.
    void Pour(Component item, Animator animator, SceneStage stage)
    {
        Down(item);
        To(M.Tree, 2);
        // Jumps the animator to Finish instead of waiting out the pour. The stage must then be
        // done within 1 s, before release.
        animator.Play("Finish");
        Assert.True(Until(() => stage.IsDone, 1));
        Up();
    }

    [Fact]
    public void DigPlantFertilizeWaterShooLadybirdsAndBasketTheApplesToLevelDone()
    {
        var main = MainScene.Build(Build);
        main.Holder.OpenScene();
        var t = M.Tree;
        var stages = M.Stages;

        var shovel = Dropped(main, 0).GetComponent<Shovel>();
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Until(() => shovel.gameObject.activeSelf && main.IsIdle));
            // Puts the shovel back to Idle before each dig.
            shovel.Animator.Play("Idle");
            Down(shovel);
            To(t.ShovelDropzone.transform);
            // Playing Dirt must hide the i-th hole earth within 1 s.
            shovel.Animator.Play("Dirt");
            Assert.True(Until(() => !t.TreeEarth[i].activeSelf, 1));
            // Moves toward the ground zone with no hold, only until the shovel's drag is disabled.
            To(t.GroundDropzone, 0, () => !shovel.DragBehaviour.enabled);
            Up();
            // Each dig adds one to stage 0 and shows the matching earth on the pile.
            Assert.True(Until(() => stages[0].CurrentProgress == i + 1 && t.Earth[i].activeSelf));
        }

        Drag(Dropped(main, 1), t.SeedDropzone);
        Assert.Equal(Away, shovel.transform.position);

        Pour(Dropped(main, 2), t.FertilizerAnimator, stages[2]);
        // The hose only becomes active after the fertilizer pour.
        Assert.True(Until(() => M.Hose.gameObject.activeSelf && main.IsIdle));
        Pour(M.Hose, t.TreeAnimator, stages[3]);

        for (int i = 0; i < 16; i++)
        {
            var bird = M.LadyBirds[i];
            // Waits until the bird reaches its MovePosition; each tap then adds exactly one.
            Assert.True(Until(() => bird.transform.position == bird.GetComponent<Move>().MovePosition && main.IsIdle));
            Tap(bird);
            Assert.Equal(i + 1, stages[4].CurrentProgress);
        }

        foreach (var apple in M.Apples)
        {
            // Each apple is dragged only once its collider is on, the basket has arrived and the
            // scene is idle.
            Assert.True(Until(() => apple.Collider2D.enabled && M.Basket.transform.position.y == -0.58f && main.IsIdle));
            Drag(apple, M.Basket);
        }
        AssertLevelDone(main, M.gameObject);
    }
}
