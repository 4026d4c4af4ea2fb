/*
 * Drives the honey scene end to end in one xUnit test and builds that scene's object graph for it.
 * The test opens the scene through the main scene's holder, then walks its five stages in order:
 * smoking arrived bees, tapping both hives open, spinning each comb in the small extractor,
 * tapping the big extractor to fill three jars, and dragging those jars into the basket.
 * HoneyScene.Build wires every part the manager and its behaviours read, with stage targets 10, 2,
 * 2, 3 and 3, and registers the root with the main scene under the honey shop type. Steps wait on
 * main.IsIdle or an Engine.RunUntil condition so each tap or drag lands when the scene accepts it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;

public class HoneyTests : GameTest
{
    [Fact]
    public void SmokerDrivesTheBeesHivesOpenCombsSpinThreeJarsFillAndGoToTheBasketToLevelDone()
    {
        // Assigned inside the build callback; the next lines read honey.Manager at once, so
        // MainScene.Build has to run the callback before it returns.
        HoneyScene honey = null;
        var main = MainScene.Build(s => honey = HoneyScene.Build(s));
        var m = honey.Manager;
        var stages = m.Stages;
        main.Holder.OpenScene();
        // The hand turning active within 5 seconds is the sign that the scene has started.
        Assert.True(Engine.RunUntil(() => m.Hand.gameObject.activeSelf, 5));
        Engine.Run(1);
        // The smoker is found by type, and the next assertion pins it under the scene root, the
        // transform that drag.Parent names in Build.
        var smoker = Object.FindObjectOfType<HandSmoker>();
        Assert.Equal(honey.Root.transform, smoker.transform.parent);
        // During stage 0 a hive tap must not reveal its comb; hives open only in the stage 1 loop
        // below.
        Tap(m.Hives[0]);
        Assert.False(m.Hives[0].HoneyComb.gameObject.activeSelf);

        // Each pass waits for a bee that has reached its move target and drags the smoker onto it.
        // Stage 0 needs 10 hits, and the cap of 40 passes only stops a failing run from hanging.
        for (int i = 0; i < 40 && !stages[0].IsDone; i++)
        {
            Assert.True(Engine.RunUntil(() => main.IsIdle && smoker.Bees.Any(Arrived), 5));
            Drag(smoker, smoker.Bees.First(Arrived));
        }
        Assert.Equal(10, stages[0].CurrentProgress);
        Engine.Run(2);
        // Bees start at y 1.2 and fly down to 0.45 or 0.65, so y above 1.1 shows that every bee
        // has gone back up after the stage.
        Assert.All(m.Bees, b => Assert.True(b.transform.position.y > 1.1f));

        // Stage 1 has a target of 2, one tap for each hive, and each tap shows that hive's comb.
        foreach (var hive in m.Hives)
        {
            Assert.True(main.WaitIdle());
            Tap(hive);
            Assert.True(hive.HoneyComb.gameObject.activeSelf);
        }

        foreach (var hive in m.Hives)
        {
            var heath = m.HoneyHeath;
            // Progress is recorded before the comb is dropped, so the spin loop can stop as soon
            // as stage 2 moves past it.
            int done = stages[2].CurrentProgress;
            Engine.Step();
            Assert.True(main.WaitIdle());
            // Dropping on the heath hides the hive's comb and shows the heath's own comb in its
            // place.
            Drag(hive.HoneyComb, heath);
            Assert.False(hive.HoneyComb.gameObject.activeSelf);
            Assert.True(heath.HoneyComb.gameObject.activeSelf);
            // Up to five strokes of 0.3 by 0.3 from the heath's centre, each followed by 1.2
            // seconds; the stage has to gain exactly one after its last stroke.
            for (int turn = 0; turn < 5 && stages[2].CurrentProgress == done; turn++)
            {
                Drag(heath.transform.position, heath.transform.position + new Vector3(0.3f, 0.3f));
                Engine.Run(1.2f);
                if (turn == 0) Assert.Equal(done, stages[2].CurrentProgress); // one turn spins half a comb
            }
            Assert.Equal(done + 1, stages[2].CurrentProgress);
            Assert.False(heath.HoneyComb.gameObject.activeSelf);
        }

        var big = m.HoneyHeathBig;
        // The big extractor appears only after stage 2 is done.
        Assert.True(Engine.RunUntil(() => big.gameObject.activeSelf && main.IsIdle, 5));
        for (int i = 0; i < 3; i++)
        {
            // The empty jar's mover carries it to CanPosition (0, -0.5, -2) and then calls
            // OnJarMoveEnd, so each round waits for it to get there.
            Assert.True(Engine.RunUntil(() => main.IsIdle && Vector3.Distance(big.EmptyJar.transform.position, big.CanPosition) < 0.01f, 10));
            // The first tap shows the jar; the second adds one animator trigger, so after rounds
            // 1, 2 and 3 the trigger count is 1, 2 and 3.
            Tap(big);
            Assert.True(big.Jar.activeSelf);
            Tap(big);
            Assert.Equal(i + 1, big.Animator.triggers.Count);
        }
        Assert.True(Engine.RunUntil(() => stages[3].IsDone, 10));
        // TrashHolder is the same transform the big extractor was given, and it holds one child
        // per filled jar.
        Assert.Equal(3, m.TrashHolder.childCount);

        // Stage 4 has a target of 3, one for each full jar dragged into the basket.
        foreach (var jar in m.FullJars)
        {
            Assert.True(Engine.RunUntil(() => honey.Basket.gameObject.activeSelf && main.IsIdle, 10));
            Drag(jar, honey.Basket);
            Engine.Run(1);
        }
        Assert.Equal(3, stages[4].CurrentProgress);

        AssertLevelDone(main, honey.Root);
    }

    /// <summary>
    /// True for an active bee within 0.1 of its Move target; every bee gets a Move in Build, so
    /// GetComponent finds one.
    /// </summary>
    static bool Arrived(Reset bee)
    {
        return bee.gameObject.activeSelf && Vector3.Distance(bee.transform.position, bee.GetComponent<Move>().MovePosition) < 0.1f;
    }
}

// The Honey scene as its scene file would join it: the hand with the smoker, ten bees, two hives
// with their combs, the small extractor, the big one with its jars, the full jars and the basket.
public sealed class HoneyScene
{
    public GameObject Root;
    public HoneySceneManager Manager;
    public Basket Basket;

    /// <summary>
    /// Builds the scene under an inactive root so the holder turns it on only when the scene opens.
    /// Build fills the manager's lists, connects hand, smoker, hives, both extractors and jars
    /// through persistent listeners, and registers the root last.
    /// </summary>
    public static HoneyScene Build(MainScene main)
    {
        var scene = new HoneyScene();
        var root = scene.Root = Obj("HoneyScene", main.Root, active: false);
        var m = scene.Manager = root.AddComponent<HoneySceneManager>();
        m.SceneHolder = main.Holder;
        m.Stages = new[] { 10, 2, 2, 3, 3 }.Select(n => new SceneStage { ProgressToDone = n }).ToList();
        m.Character = Obj("Character", root, 0, 0, -2, false);
        m.Rays = Obj("Rays", root, 0, 0, -1.5f, false);
        m.ProgressBar = AddProgressBar(root);
        m.TrashHolder = Obj("Trash", root).transform;
        m.Background2 = Obj("Background2", root, 0, 0, 1, false);
        scene.Basket = AddBasket(root, m, new Vector3(0, -2, -7), new Vector3(3, -0.44f, -7));
        m.Basket = scene.Basket.Reset;

        for (int i = 0; i < 10; i++)
        {
            // Bee i starts at x = -1.35 + 0.3i, from -1.35 for bee 0 to 1.35 for bee 9, and its
            // mover targets y 0.45 for even i and 0.65 for odd i.
            var bee = Part<Reset>(root, "Bee" + i, -1.35f + 0.3f * i, 1.2f, -2, 0.12f);
            bee.tag = "Bee";
            var fly = bee.gameObject.AddComponent<Fly>();
            fly.Radius = 0.03f;
            var move = Mover(bee.gameObject, new Vector3(-1.35f + 0.3f * i, 0.45f + 0.2f * (i % 2), -2));
            move.IsMoveOnEnable = true;
            move.IsBlockInput = false;
            // A bee starts flying once its move ends.
            move.OnMoveDone.AddPersistentListener(fly.StartFly);
            m.Bees.Add(bee);
        }

        m.Hand = SceneParts.AddHand(root, 0, -0.8f, -6);
        m.HandSkin = Sprite("HandSkin");

        var item = m.HandItem = Obj("HandSmoker", root, active: false);
        Renderer(item);
        Box(item);
        var drag = item.AddComponent<DragBehaviour>();
        drag.Parent = root.transform;
        drag.ClearParent = drag.DisableCollider = false;
        var handSmoker = item.AddComponent<HandSmoker>();
        handSmoker.SceneManager = m;
        // ToList gives the smoker its own list holding the same bees as the manager's list.
        handSmoker.Bees = m.Bees.ToList();
        handSmoker.Smoke = Smoke(item);
        // The smoker activates when the player starts dragging it.
        drag.OnBeginDragEvent.AddPersistentListener(handSmoker.Activate);
        m.Smoker = Add<Smoker>(root, "Smoker", -1.4f, -0.6f, -2);
        m.Smoker.SmokerSpriteRenderer = Renderer(m.Smoker.gameObject);
        m.Smoker.Smoke = Smoke(m.Smoker.gameObject);

        for (int i = 0; i < 2; i++)
        {
            // The hives stand at x -1 and -0.2, with each comb just above its hive.
            var hive = Add<Hive>(root, "Hive" + i, -1 + 0.8f * i, -0.4f, -1);
            hive.SceneManager = m;
            hive.SpriteRenderer = Renderer(hive.gameObject);
            hive.HiveSprite = hive.SpriteRenderer.sprite;
            hive.OpenHiveSprite = Sprite("OpenHive");
            // Pulses the hive between 0.9 and 1.1 of its size in a loop.
            var pulse = hive.ScaleScript = hive.gameObject.AddComponent<Scale>();
            pulse.MaxSize = 1.1f;
            pulse.MinSize = 0.9f;
            pulse.GrowFactor = 1;
            pulse.IsLoop = true;
            Button(hive.gameObject, hive.OnClick, 0.4f, 0.4f);
            hive.HoneyComb = Part<Reset>(root, "Comb" + i, -1 + 0.8f * i, -0.3f, -3, 0.2f);
            var combDrag = hive.HoneyComb.gameObject.AddComponent<DragBehaviour>();
            combDrag.IsReturnOnFail = true;
            combDrag.enabled = false;
            m.Hives.Add(hive);
        }

        // The heath starts at x 2.5, and its mover targets x 1.
        var heath = m.HoneyHeath = Part<HoneyHeath>(root, "HoneyHeath", 2.5f, 0, -1, 0.6f);
        heath.SceneManager = m;
        Mover(heath.gameObject, new Vector3(1, 0, -1));
        heath.Circle = Obj("Circle", heath.gameObject, active: false).transform;
        heath.HoneyComb = Part<Reset>(heath.gameObject, "Comb", 0, 0.1f, -0.1f);
        heath.CombMovePosition = new Vector3(1, -0.1f, -1.1f);
        heath.Particles = Add<ParticleSystem>(root, "Particles", active: false).transform;
        heath.Dropzone = heath.gameObject.AddComponent<Dropzone>();
        heath.Dropzone.OnDropEvent.AddPersistentListener(heath.OnDrop);
        // Listeners run in the order they were added: OnDrop first, then the dropzone switches its
        // drag item off.
        heath.Dropzone.OnDropEvent.AddPersistentListener(heath.Dropzone, d => d.SetActiveDragItem(false));

        var big = m.HoneyHeathBig = Part<HoneyHeathBig>(root, "HoneyHeathBig", 0, 0.1f, -1);
        big.SceneManager = m;
        big.Animator = big.gameObject.AddComponent<Animator>();
        big.TrashHolder = m.TrashHolder;
        big.CanPosition = new Vector3(0, -0.5f, -2);
        big.Jar = Obj("Jar", big.gameObject, 0, -0.6f, -0.5f, false);
        Button(big.gameObject, big.OnClick, 0.6f, 0.4f);
        // The empty jar starts at x -2.2, left of CanPosition.
        big.EmptyJar = Part<Reset>(root, "EmptyJar", -2.2f, -0.5f, -2);
        var jarMove = Mover(big.EmptyJar.gameObject, big.CanPosition);
        jarMove.IsMoveOnEnable = true;
        jarMove.OnMoveDone.AddPersistentListener(big.OnJarMoveEnd);
        big.FullJar = Obj("FullJar", root, active: false);
        Mover(big.FullJar, new Vector3(2.5f, -0.5f, -2));
        for (int i = 0; i < 3; i++)
        {
            // Three draggable full jars at x -1.2, -0.9 and -0.6 that go back when dropped outside
            // a target.
            m.FullJars.Add(Part<Reset>(root, "FullJar" + i, -1.2f + 0.3f * i, -0.5f, -3, 0.2f));
            m.FullJars[i].gameObject.AddComponent<DragBehaviour>().IsReturnOnFail = true;
        }

        main.AddScene(ShopItemType.Honey, root);
        return scene;
    }

    // A part the scene reset hides and puts back in place.
    static T Part<T>(GameObject parent, string name, float x, float y, float z, float box = 0) where T : Reset
    {
        // Parts start inactive and are hidden on reset. With the default box of 0 no collider is
        // added, as for the heath's comb, the big extractor and the empty jar.
        var part = Add<T>(parent, name, x, y, z, false);
        part.IsDisableOnReset = true;
        Renderer(part.gameObject);
        if (box > 0) Box(part.gameObject, box, box);
        return part;
    }

    static Disolve Smoke(GameObject parent)
    {
        // An inactive child 0.2 above its parent whose Sprites array holds its single renderer.
        var smoke = Add<Disolve>(parent, "Smoke", 0, 0.2f, -0.1f, false);
        smoke.Sprites = new[] { Renderer(smoke.gameObject) };
        return smoke;
    }
}
