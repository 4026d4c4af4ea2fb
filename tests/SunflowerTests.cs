/*
 * Plays the Sunflower level end to end and defines the scene it runs on. SunflowerScene.Build lays
 * out a tractor with two rows of stops, seven holes under those stops, a hose, six crows that fly
 * down when enabled, the hand and the basket. It registers the root under ShopItemType.Sunflower.
 * The test walks the four stages in order (sowing, watering, chasing crows, basketing) and checks
 * each stage's progress counter as it goes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;

public class SunflowerTests : GameTest
{
    [Fact]
    public void TheTractorSowsTheHolesTheHoseWatersThemTheCrowsAreChasedAndTheSunflowersFillTheBasket()
    {
        var main = Open(SunflowerScene.Build, out var s);
        var m = s.Manager;

        for (int i = 0; i < 7; i++)
        {
            var hole = m.Holes[i];
            Assert.True(Engine.RunUntil(() => hole.SeedDropzone.activeSelf && main.IsIdle, 10));
            // The tractor faces right (scale x 1) for the three top-row holes and left (-1) for
            // the four bottom-row holes, where the stop x values fall back.
            Assert.Equal(i < 3 ? 1 : -1, m.Tractor.transform.localScale.x);
            Engine.Step();
            // The seed used is the last one still shown on the tractor; each successful drop hides
            // it.
            var seed = m.Tractor.SeedsList.Last(x => x.gameObject.activeSelf);
            Drag(seed, hole);
            Assert.False(seed.gameObject.activeSelf);
            Assert.True(hole.Sunflower.activeSelf);
        }
        Assert.True(Engine.RunUntil(() => !m.Tractor.gameObject.activeSelf && m.Hose.gameObject.activeSelf && main.IsIdle, 10));

        for (int i = 0; i < 7; i++)
        {
            var animator = m.Holes[i].SunflowerAnimator;
            Drag(m.Hose, m.Holes[i]);
            Assert.Equal(new[] { "IsStart" }, animator.triggers);
            if (i == 0)
            {
                // Pulling the hose 0.4 up off the first hole pauses its sunflower animator (speed
                // 0), and dragging it back resumes it (speed 1).
                Drag(m.Hose.transform.position, m.Hose.transform.position + Vector3.up * 0.4f);
                Assert.Equal(0, animator.speed);
                Drag(m.Hose, m.Holes[i]);
                Assert.Equal(1, animator.speed);
            }
            Engine.Run(1);
            // Forcing the Finish state completes the grow, and each hole adds one to stage 1.
            animator.Play("Finish");
            Engine.Run(1);
            Assert.Equal(i + 1, m.Stages[1].CurrentProgress);
        }

        var tapped = new HashSet<Reset>();
        for (int i = 0; i < 6; i++)
        {
            Reset crow = null;
            // A crow counts as ready only when it is active, not yet tapped and resting at its
            // Move target, so taps never hit a crow still flying.
            Assert.True(Engine.RunUntil(() => main.IsIdle && (crow = m.Crows.FirstOrDefault(c => c.gameObject.activeSelf
                && !tapped.Contains(c) && c.transform.position == c.GetComponent<Move>().MovePosition)) != null, 10));
            Tap(crow);
            tapped.Add(crow);
            Assert.Equal(i + 1, m.Stages[2].CurrentProgress);
            // The bar mask tracks stage 2 out of six crows: after the third crow, 3 / 6 = 0.5.
            Assert.Equal((i + 1) / 6f, m.ProgressBar.MaskTransform.localScale.x, 3);
        }

        // Harvest starts once every hole shows its Seed head, and the sun rays must be on by then.
        Assert.True(Engine.RunUntil(() => m.Holes.All(h => h.Seed.gameObject.activeSelf) && main.IsIdle, 10));
        Assert.True(m.SunRays.activeSelf);
        for (int i = 0; i < 7; i++)
        {
            Assert.True(main.WaitIdle());
            Engine.Step();
            Drag(m.Holes[i].Seed, s.Basket);
            Engine.Run(1);
            Assert.Equal(i + 1, m.Stages[3].CurrentProgress);
        }

        AssertLevelDone(main, m.gameObject);
    }
}

// The Sunflower scene as its scene file would join it: the tractor with its seeds and its stops,
// two rows of holes, the hand, the hose, the crows, the sun rays and the basket.
public sealed class SunflowerScene
{
    public SunfloweSceneManager Manager;
    public Basket Basket;

    public static SunflowerScene Build(MainScene main)
    {
        var scene = new SunflowerScene();
        var root = Obj("SunflowerScene", main.Root, active: false);
        Add<BorderFit>(root, "Border");
        var manager = scene.Manager = root.AddComponent<SunfloweSceneManager>();
        manager.SceneHolder = main.Holder;
        // Stage sizes 7, 7, 6, 7 follow seven holes sown, seven watered, six crows and seven heads
        // basketed.
        manager.Stages = new[] { 7, 7, 6, 7 }.Select(n => new SceneStage { ProgressToDone = n }).ToList();
        manager.Character = Obj("Character", root, 0, 0, -2, false);
        manager.Rays = Obj("Rays", root, 0, 0, -1.5f, false);
        manager.SunRays = Obj("SunRays", root, 0, 0.7f, -1.5f, false);
        manager.TrashHolder = Obj("Trash", root).transform;
        manager.ProgressBar = AddProgressBar(root);
        scene.Basket = AddBasket(root, manager, new Vector3(1.35f, -2, -5), new Vector3(3.5f, -0.58f, -5));
        manager.Basket = scene.Basket.Reset;

        var tractor = manager.Tractor = Add<Tractor>(root, "Tractor", -2.6f, 0.55f, -1, false);
        tractor.IsDisableOnReset = true;
        tractor.SceneManager = manager;
        tractor.SeedsList = new List<DragBehaviour>();
        float[] xs = { -1, -0.3f, 0.4f, 1.2f, 0.9f, 0.2f, -0.5f, -1.2f, -2.6f };
        // The first four stops are on the top row at y 0.55 and the rest on the bottom row at
        // -0.15. The ninth stop, x -2.6, equals the tractor's start x.
        tractor.MovePositions = xs.Select((x, i) => new Vector3(x, i < 4 ? 0.55f : -0.15f, -1)).ToArray();
        manager.Holes = new List<SunflowerHole>();
        for (int i = 0; i < 7; i++)
        {
            // Each seed's z drops by 0.01, so their depth order follows their index.
            var seed = Obj("Seed" + i, tractor.gameObject, 0, 0.25f, -1 - 0.01f * i);
            seed.AddComponent<Reset>().IsUseLocalSpace = true;
            var drag = Draggable(seed);
            drag.OnSccessfullDropEvent.AddPersistentListener(tractor, t => t.OnSeedDrop(seed));
            tractor.SeedsList.Add(drag);

            // Holes 0–2 use stops 0–2, and holes 3–6 skip stop 3 to use stops 4–7. For example,
            // hole 3 sits under stop 4 at (0.9, -0.15 - 0.3 = -0.45).
            var stop = tractor.MovePositions[i < 3 ? i : i + 1];
            var hole = Add<SunflowerHole>(root, "Hole" + i, stop.x, stop.y - 0.3f);
            Box(hole.gameObject, 0.3f, 0.2f);
            hole.SceneManager = manager;
            hole.Arrow = Obj("Arrow", hole.gameObject, 0, 0.2f, active: false);
            hole.Earth = Obj("Earth", hole.gameObject, active: false).AddComponent<Disolve>();
            hole.Earth.Sprites = new[] { Renderer(hole.Earth.gameObject) };
            hole.Sunflower = Obj("Sunflower", hole.gameObject, 0, 0.1f, -0.5f, false);
            hole.SunflowerAnimator = hole.Sunflower.AddComponent<Animator>();
            hole.SeedDropzone = Obj("SeedDropzone", hole.gameObject, 0, 0, -1, false);
            Box(hole.SeedDropzone, 0.3f, 0.3f);
            hole.SeedDropzone.AddComponent<Dropzone>().OnDropEvent.AddPersistentListener(hole.OnSeedDrop);
            // The head starts hidden and is itself draggable, ready for the basket stage.
            hole.Seed = Hidden(hole.gameObject, "Head", 0, 0.15f, -2);
            Draggable(hole.Seed.gameObject);
            hole.Top = Hidden(hole.gameObject, "Top", 0, 0.25f, -0.6f);
            manager.Holes.Add(hole);
        }

        manager.Hand = SceneParts.AddHand(root, 0, -0.6f, -4);
        manager.HandItem = Obj("HandSeeds", root, active: false);
        Renderer(manager.HandItem);

        var hose = manager.Hose = Hidden(root, "Hose", 0, 0.8f, -3);
        hose.tag = "Water";
        Box(hose.gameObject);
        hose.gameObject.AddComponent<DragBehaviour>().DisableCollider = false;
        Mover(hose.gameObject, new Vector3(0, 1.5f, -3));

        manager.Crows = new List<Reset>();
        for (int i = 0; i < 6; i++)
        {
            // Six crows spaced 0.48 apart span x -1.2 to 1.2. Each starts at y 1.3 and, once
            // enabled, moves straight down to y 0.
            var crow = Hidden(root, "Crow" + i, -1.2f + 0.48f * i, 1.3f, -3);
            var move = Mover(crow.gameObject, new Vector3(crow.transform.position.x, 0, -3));
            move.IsMoveOnEnable = true;
            var bird = crow.gameObject.AddComponent<LadyBird>();
            bird.SceneManager = manager;
            bird.Reset = crow;
            bird.MoveScript = move;
            // Tapping a crow calls its LadyBird Return; the Reset it holds is what the test
            // tracks.
            Button(crow.gameObject, bird.Return, 0.25f, 0.2f);
            manager.Crows.Add(crow);
        }

        main.AddScene(ShopItemType.Sunflower, root);
        return scene;
    }

    /// <summary>
    /// Gives a seed or head a sprite, a 0.15 box and a drag that returns on a failed drop and keeps
    /// its parent.
    /// </summary>
    static DragBehaviour Draggable(GameObject go)
    {
        Renderer(go);
        Box(go, 0.15f, 0.15f);
        var drag = go.AddComponent<DragBehaviour>();
        drag.IsReturnOnFail = true;
        drag.ClearParent = false;
        return drag;
    }

    /// <summary>
    /// Creates an inactive Reset child that is disabled again whenever it resets.
    /// </summary>
    static Reset Hidden(GameObject parent, string name, float x, float y, float z)
    {
        var reset = Add<Reset>(parent, name, x, y, z, false);
        reset.IsDisableOnReset = true;
        return reset;
    }
}
