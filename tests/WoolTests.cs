/*
 * Defines the Wool scene and plays it. Three sheep walk in one after another, and the dragged
 * clipper cuts each sheep's four patches. The table then slides in with the wheel, spinning the
 * wheel makes three wool balls, and the balls go into the basket. Ground wool piles are shared by
 * every sheep and the wheel, and the table's reset also resets the wheel. Shear and Spin drive the
 * pointer frame by frame through EventSystem. The second test checks that dragging off a patch
 * mid-cut pauses it and returning finishes it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static SceneKit;

// The Wool scene as its scene file would join it: three sheep of four wool patches, the clipper,
// the ground wool, the spinning table with its wheel and wool points, and the basket.
public sealed class WoolScene
{
    public WoolSceneManager Manager;
    public MakeWool Wheel;
    public Basket Basket;

    public static WoolScene Build(MainScene main)
    {
        var scene = new WoolScene();
        var root = Obj("WoolScene", main.Root, active: false);
        var manager = scene.Manager = root.AddComponent<WoolSceneManager>();
        manager.SceneHolder = main.Holder;
        // Twelve patches (three sheep × four), three balls spun, three balls basketed.
        manager.Stages = new List<SceneStage> { new SceneStage { ProgressToDone = 12 }, new SceneStage { ProgressToDone = 3 }, new SceneStage { ProgressToDone = 3 } };
        manager.Character = Obj("Character", root, 0, 0, -2, false);
        manager.Rays = Obj("Rays", root, 0, 0, -1.5f, false);
        manager.TrashHolder = Obj("Trash", root);
        scene.Basket = AddBasket(root, manager, new Vector3(0, -2, -5), new Vector3(3, -0.58f, -5));
        manager.Basket = scene.Basket.Reset;

        manager.GroundWool = new List<Disolve>();
        for (int i = 0; i < 3; i++)
        {
            var ground = Add<Disolve>(root, "GroundWool" + i, -0.6f + 0.3f * i, -0.8f, -0.5f);
            ground.Sprites = new[] { Renderer(ground.gameObject) };
            ground.IsInvertReset = false;
            manager.GroundWool.Add(ground);
        }

        var clipper = manager.Clipper = Add<Clipper>(root, "Clipper", 1.2f, -0.6f, -3);
        clipper.Animator = clipper.gameObject.AddComponent<Animator>();
        clipper.Collider2D = Box(clipper.gameObject, 0.1f, 0.1f);
        clipper.MoveScript = Mover(clipper.gameObject, Vector3.zero);
        var drag = clipper.Drag = clipper.gameObject.AddComponent<DragBehaviour>();
        drag.DisableCollider = false;
        drag.ClearParent = false;
        drag.OnBeginDragEvent.AddPersistentListener(clipper, c => c.OnDrag(true));
        drag.OnEndDragEvent.AddPersistentListener(clipper, c => c.OnDrag(false));
        // Each clipper reset re-enables its drag, and the test waits for Drag.enabled before each
        // sheep.
        clipper.OnReset.AddPersistentListener(drag, d => d.enabled = true);

        manager.Sheep = new List<Sheep>();
        for (int i = 0; i < 3; i++)
        {
            var sheep = Add<Sheep>(root, "Sheep" + i, 3, -0.2f, -1);
            sheep.IsDisableOnReset = true;
            sheep.SceneManager = manager;
            sheep.Animator = sheep.gameObject.AddComponent<Animator>();
            // Each sheep starts off to the right at x 3 and, once enabled, walks to x -0.3.
            sheep.MoveScript = Mover(sheep.gameObject, new Vector3(-0.3f, -0.2f, -1), 2);
            sheep.MoveScript.IsMoveOnEnable = true;
            sheep.GroundWools = manager.GroundWool.ToArray();
            sheep.SheepWools = new SheepWool[4];
            for (int w = 0; w < 4; w++)
            {
                // The patches form a 2×2 grid. w % 2 picks x -0.1 or 0.1, and integer w / 2 picks
                // y -0.08 or 0.08; e.g. w = 3 gives (0.1, 0.08).
                var wool = sheep.SheepWools[w] = Add<SheepWool>(sheep.gameObject, "Wool" + w, w % 2 * 0.2f - 0.1f, w / 2 * 0.16f - 0.08f, -0.1f);
                wool.tag = "Wool";
                wool.Sheep = sheep;
                wool.Sprite = Renderer(wool.gameObject);
                wool.Collider2D = Box(wool.gameObject, 0.12f, 0.12f);
            }
            manager.Sheep.Add(sheep);
        }

        var table = manager.Table = Add<Reset>(root, "Table", 3, 0.1f, -1);
        table.IsDisableOnReset = true;
        Mover(table.gameObject, new Vector3(0.5f, 0.1f, -1)).IsMoveOnEnable = true;
        var wheel = scene.Wheel = Add<MakeWool>(table.gameObject, "Wheel", 0, 0.2f, -0.5f);
        Box(wheel.gameObject, 0.4f, 0.4f);
        table.OnReset.AddPersistentListener(wheel.ResetToDefault);
        // Only the first sheep is handed to the wheel.
        wheel.Sheep = manager.Sheep[0];
        wheel.GroundWools = manager.GroundWool.ToArray();
        wheel.TrashHolder = manager.TrashHolder.transform;
        // The balls' landing points are at x -1.2, -0.95 and -0.7, y 0.6, and the test expects
        // ball i at point i.
        wheel.WoolPoints = Enumerable.Range(0, 3).Select(i => Obj("WoolPoint" + i, root, -1.2f + 0.25f * i, 0.6f, -2).transform).ToArray();
        wheel.Particles = Obj("Particles", root, active: false);
        var ball = Obj("WoolBall", root, active: false);
        // The ball prefab starts at scale 0.3 with a Scale of MaxSize 1 and GrowFactor 2.
        ball.transform.localScale = Vector3.one * 0.3f;
        Renderer(ball);
        Box(ball, 0.15f, 0.15f);
        ball.AddComponent<DragBehaviour>().IsReturnOnFail = true;
        Mover(ball, Vector3.zero);
        var scale = ball.AddComponent<Scale>();
        scale.MaxSize = 1;
        scale.GrowFactor = 2;
        wheel.WoolPrefab = ball;

        main.AddScene(ShopItemType.Wool, root);
        return scene;
    }
}

public class WoolTests : GameTest
{
    [Fact]
    public void ThreeSheepShornTheWoolSpunAndTheBallsFillTheBasketToLevelDone()
    {
        var main = Open(WoolScene.Build, out var wool);
        var manager = wool.Manager;

        for (int i = 0; i < 3; i++)
        {
            var sheep = manager.Sheep[i];
            // A sheep is ready at x -0.3 once the clipper drag is on again and the scene is idle.
            Assert.True(Engine.RunUntil(() => sheep.transform.position.x == -0.3f && manager.Clipper.Drag.enabled && main.IsIdle, 15));
            Shear(manager.Clipper, sheep.SheepWools);
            // After sheep i, 4 × (i + 1) patches are cut, so 12 after the third.
            Assert.Equal(4 * (i + 1), manager.Stages[0].CurrentProgress);
            Assert.All(sheep.SheepWools, w => Assert.False(w.gameObject.activeSelf));
            // Each shorn sheep walks off to x -3, and ground pile i is then fully shown.
            Assert.True(Engine.RunUntil(() => sheep.transform.position.x == -3, 5));
            Assert.True(manager.GroundWool[i].Sprites[0].color.a >= 1);
        }

        Assert.True(Engine.RunUntil(() => wool.Wheel.transform.position.x == 0.5f && main.IsIdle, 10));
        var angle = wool.Wheel.transform.eulerAngles;
        // The spin goes on until three balls are children of the trash holder, and the wheel angle
        // must change.
        Assert.True(Spin(wool.Wheel, () => manager.TrashHolder.transform.childCount == 3, 30));
        Assert.NotEqual(angle, wool.Wheel.transform.eulerAngles);
        Assert.Equal(3, manager.Stages[1].CurrentProgress);

        var balls = manager.TrashHolder.transform.Cast<Transform>().ToList();
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Engine.RunUntil(() => main.IsIdle && wool.Basket.transform.position.y == -0.58f, 10));
            // By the first basket drag the middle ground pile has faded out.
            if (i == 0) Assert.True(manager.GroundWool[1].Sprites[0].color.a <= 0);
            // Trash holder child order matches WoolPoints order, so ball i sits at point i.
            Assert.Equal(wool.Wheel.WoolPoints[i].position, balls[i].position);
            Drag(balls[i], wool.Basket);
            Engine.Run(1);
            Assert.Equal(i + 1, manager.Stages[2].CurrentProgress);
        }

        AssertLevelDone(main, manager.gameObject);
    }

    [Fact]
    public void AClipperDraggedOffAPatchPausesItAndBackOnFinishesItForOneUnit()
    {
        var main = Open(WoolScene.Build, out var wool);
        var manager = wool.Manager;
        var patch = manager.Sheep[0].SheepWools[0];
        Assert.True(Engine.RunUntil(() => manager.Sheep[0].transform.position.x == -0.3f && main.IsIdle, 10));

        var start = manager.Clipper.transform.position;
        // Reaching the patch and then pulling back leaves it part cut, with alpha between 0.4 and
        // 0.9. A further second leaves that alpha unchanged, so cutting stops off the patch.
        Drag(start, patch.transform.position, 0.2f, 0.2f);
        Drag(patch.transform.position, start, 0.2f, 1f);
        float alpha = patch.Sprite.color.a;
        Assert.InRange(alpha, 0.4f, 0.9f);
        Engine.Run(1);
        Assert.Equal(alpha, patch.Sprite.color.a);

        // Coming back finishes the patch and counts exactly one unit.
        Drag(start, patch.transform.position, 0.2f, 1f);
        Engine.Run(1);
        Assert.False(patch.gameObject.activeSelf);
        Assert.Equal(1, manager.Stages[0].CurrentProgress);

        // A disabled clipper held on wool does not cut.
        manager.Clipper.IsDisabled = true;
        // Three frames held over the next patch with IsDisabled set must leave IsCutting false.
        EventSystem.PointerDown(ToScreen(patch.transform.position));
        EventSystem.PointerMove(ToScreen(manager.Sheep[0].SheepWools[1].transform.position));
        Engine.Step(3);
        Assert.False(manager.Clipper.Animator.GetBool("IsCutting"));
        EventSystem.PointerUp(ToScreen(patch.transform.position));
    }

    // Holds the dragged clipper on each patch in turn until it is clipped away, then lets go.
    static void Shear(Clipper clipper, SheepWool[] wools)
    {
        // Presses at the clipper and keeps it held for every patch, waiting up to two seconds for
        // each to vanish. The release and a final step come only after the last patch.
        var at = clipper.transform.position;
        EventSystem.PointerDown(ToScreen(at));
        foreach (var wool in wools)
        {
            var to = wool.transform.position;
            for (int f = 1; f <= 10; f++)
            {
                EventSystem.PointerMove(ToScreen(Vector3.Lerp(at, to, f / 10f)));
                Engine.Step();
            }
            Assert.True(Engine.RunUntil(() => !wool.gameObject.activeSelf, 2));
            at = to;
        }
        EventSystem.PointerUp(ToScreen(at));
        Engine.Step();
    }

    // Turns the pointer round and round on the wheel until done or the seconds run out.
    static bool Spin(MakeWool wheel, System.Func<bool> done, float seconds)
    {
        var centre = wheel.transform.position;
        EventSystem.PointerDown(ToScreen(centre));
        // The frame limit is seconds / DeltaTime; were DeltaTime 0.02, 30 s gives 1500 frames.
        // done is also checked before each frame.
        for (int f = 0; f < seconds / Engine.DeltaTime && !done(); f++)
        {
            // Each frame advances 0.3 rad round a circle of radius 0.15, one full turn about every
            // 21 frames (2π / 0.3 ≈ 20.9).
            EventSystem.PointerMove(ToScreen(centre + new Vector3(Mathf.Cos(f * 0.3f), Mathf.Sin(f * 0.3f)) * 0.15f));
            Engine.Step();
        }
        EventSystem.PointerUp(ToScreen(centre));
        // done is read again after the release, so the result reflects state after pointer up.
        return done();
    }
}
