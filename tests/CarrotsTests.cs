/*
 * Builds the Carrots scene in code and plays it through two tests. CarrotsScene.Build makes three
 * holes, each with a mole button, a hill, earth, a seeds dropzone and a carrot, and adds the seeds
 * hand item, the hose, the basket and the progress bar. The first test drives all four stages in
 * order: five moles, three sowings, three waterings and three carrots. The second test skips the
 * moles with FinishStage and checks partial and repeated sowing. Hold performs a press, a ten-step
 * drag, a callback with the pointer still down, and a release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static SceneKit;

// The Carrots scene as its scene file would join it: three holes (mole, hill, earth, seed
// dropzone, carrot), the hand with the seeds, the hose, the basket and the progress bar.
public sealed class CarrotsScene
{
    public CarrotsSceneManager Manager;
    /// <summary>
    /// Holds the holes in creation order. Index i is the i-th hole from the left.
    /// </summary>
    public List<Hole> Holes = new List<Hole>();

    public static CarrotsScene Build(MainScene main)
    {
        var scene = new CarrotsScene();
        var root = Obj("CarrotsScene", main.Root, active: false);
        var manager = scene.Manager = root.AddComponent<CarrotsSceneManager>();
        manager.SceneHolder = main.Holder;
        // The targets are 5 moles, 3 sowings, 3 waterings and 3 carrots.
        manager.Stages = new[] { 5, 3, 3, 3 }.Select(n => new SceneStage { ProgressToDone = n }).ToList();
        manager.Character = Obj("Character", root, 0, 0, -2, false);
        manager.Rays = Obj("Rays", root, 0, 0, -1.5f, false);
        manager.ProgressBar = AddProgressBar(root);
        manager.Basket = AddBasket(root, manager, new Vector3(0, -2, -3.35f), new Vector3(3, -0.626f, -3.35f)).Reset;
        manager.RightFitter = Obj("RightFitter", root, active: false);
        manager.SeedsHolder = Obj("SeedsHolder", root);
        manager.Background = Add<Reset>(root, "Background");
        // The manager gets this same list before it is filled, so the holes added below appear in
        // manager.Holes too.
        manager.Holes = scene.Holes;
        for (int i = 0; i < 3; i++)
        {
            // The holes sit at x -0.9, 0 and 0.9. The middle one is lower, at y -0.05 against
            // 0.35.
            var hole = Add<Hole>(root, "Hole" + i, -0.9f + 0.9f * i, i == 1 ? -0.05f : 0.35f, -0.2f);
            var go = hole.gameObject;
            hole.SceneManager = manager;
            Box(go, 0.3f, 0.2f);
            hole.Mole = Obj("Mole", go, 0, 0.05f, active: false);
            hole.MoleAnimator = hole.Mole.AddComponent<Animator>();
            Button(hole.Mole, hole.OnMoleClick, 0.2f, 0.2f);
            hole.ScaleScript = Add<Scale>(go, "Hill");
            hole.ScaleScript.MinSize = 0.1f;
            hole.ScaleScript.GrowFactor = 3;
            hole.EarthAnimator = Obj("Earth", go).AddComponent<Animator>();
            var zone = hole.SeedsDropzone = Obj("SeedsDropzone", go, active: false);
            zone.tag = "Dropzone";
            Box(zone, 0.3f, 0.2f);
            var dropzone = zone.AddComponent<Dropzone>();
            // The listeners run in order: progress goes up first, then the zone turns itself off.
            // The test checks the zone is inactive after each sowing.
            dropzone.OnDropEvent.AddPersistentListener(hole.UpdateProgress);
            dropzone.OnDropEvent.AddPersistentListener(zone, z => z.SetActive(false));
            hole.Carrot = Obj("Carrot", go, 0, 0.05f, -0.5f, false);
            Box(hole.Carrot, 0.15f, 0.2f);
            hole.Carrot.AddComponent<DragBehaviour>().IsReturnOnFail = true;
            scene.Holes.Add(hole);
        }

        manager.Hand = SceneParts.AddHand(root, 1.3f, -0.7f, -5, 0.1f);
        manager.HandSkin = Sprite("SeedsHand");

        var seeds = manager.HandItem = Obj("Seeds", root, active: false);
        Renderer(seeds);
        var seed = seeds.AddComponent<SeedBehaviour>();
        // The seeds keep their collider while dragged, and a drag reparents them to SeedsHolder.
        // Seeds() waits for exactly one child there.
        seed.BoxCollider2D = Box(seeds, 0.15f, 0.15f);
        var drag = seed.DragBehaviour = seeds.AddComponent<DragBehaviour>();
        drag.IsReturnOnFail = true;
        drag.DisableCollider = false;
        drag.IsSetParent = true;
        drag.Parent = manager.SeedsHolder.transform;
        seed.DropSeeds = Obj("DropSeeds", seeds, 0, -0.1f, active: false);
        seed.AnimationCurveBehaviour = Curve(seeds, Vector3.zero, new Vector3(0, 0, 60), 0.2f, AnimationCurveType.Rotation);
        seed.AnimationCurveBehaviour.IsBlockInput = false;
        manager.HandItem2 = Obj("HoseInHand", root, active: false);
        Renderer(manager.HandItem2);

        var hose = Obj("Hose", root, -1.3f, -0.6f, -5);
        hose.tag = "Water";
        manager.Hose = hose.AddComponent<Reset>();
        manager.Hose.IsDisableOnReset = true;
        Box(hose, 0.15f, 0.15f);
        var hoseDrag = hose.AddComponent<DragBehaviour>();
        hoseDrag.IsReturnOnFail = true;
        hoseDrag.DisableCollider = false;
        // The hose's Mover points at x -3. The test reads hose x <= -3 as the hose having left.
        Mover(hose, new Vector3(-3, -0.6f, -5));

        main.AddScene(ShopItemType.Carrot, root);
        return scene;
    }
}

public class CarrotsTests : GameTest
{
    [Fact]
    public void MolesTappedSeedsSownHolesWateredAndCarrotsInTheBasketToLevelDone()
    {
        var main = Open(CarrotsScene.Build, out var carrots);
        var manager = carrots.Manager;

        // Records how many moles show in each wave. The expected 1,1,1,2 sums to 5, the stage's
        // target.
        var waves = new List<int>();
        while (!manager.Stages[0].IsDone)
        {
            Assert.True(Engine.RunUntil(() => main.IsIdle && Moles(carrots).Any(), 5));
            var moles = Moles(carrots).ToList();
            waves.Add(moles.Count);
            foreach (var mole in moles) Tap(mole.transform.position);
            Engine.Run(0.3f);
            // The bar's x scale equals progress/5 to three places, for example 0.6 after three
            // moles.
            Assert.Equal(manager.Stages[0].CurrentProgress / 5f, manager.ProgressBar.MaskTransform.localScale.x, 3);
        }
        Assert.Equal(new[] { 1, 1, 1, 2 }, waves);
        // The background is off once the mole stage is done.
        Assert.False(manager.Background.gameObject.activeSelf);

        var seeds = Seeds(main, manager);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(main.WaitIdle());
            Drag(seeds, carrots.Holes[i], 0.2f, 1.1f);
            Assert.Equal(i + 1, manager.Stages[1].CurrentProgress);
            Assert.False(carrots.Holes[i].SeedsDropzone.activeSelf);
        }

        Assert.True(Engine.RunUntil(() => main.IsIdle && manager.Hose.gameObject.activeSelf, 5));
        // One extra step after the hose shows, before the first watering.
        Engine.Step();
        for (int i = 0; i < 3; i++)
        {
            var hole = carrots.Holes[i];
            Assert.True(main.WaitIdle());
            // Holds the hose over the hole for 0.5 s, expecting the earth animator in state
            // "Earth" at speed 1. It then jumps to Idle and steps twice before release.
            Hold(manager.Hose.transform.position, hole.transform.position, () =>
            {
                Engine.Run(0.5f);
                Assert.Equal("Earth", hole.EarthAnimator.state);
                Assert.Equal(1f, hole.EarthAnimator.speed);
                hole.EarthAnimator.Play("Idle");
                Engine.Step(2);
            });
            Assert.Equal(i + 1, manager.Stages[2].CurrentProgress);
        }

        // The hose leaves and the basket comes.
        Assert.True(carrots.Holes.All(h => h.Carrot.activeSelf));
        // The basket's second build position had x 3. Here the test expects the basket at x 0 with
        // that position's y and z.
        var basketAt = new Vector3(0, -0.626f, -3.35f);
        Assert.True(Engine.RunUntil(() => main.IsIdle && manager.Hose.transform.position.x <= -3
            && Vector3.Distance(manager.Basket.transform.position, basketAt) < 0.001f, 5));
        for (int i = 0; i < 3; i++)
        {
            Assert.True(main.WaitIdle());
            Drag(carrots.Holes[i].Carrot.transform, manager.Basket);
            Engine.Run(1);
            Assert.Equal(i + 1, manager.Stages[3].CurrentProgress);
        }

        AssertLevelDone(main, manager.gameObject);
    }

    [Fact]
    public void SowingResumesOnAPlotLeftMidwayAndASeedLetGoOnAPlotFinishesThereThenComesBack()
    {
        var main = Open(CarrotsScene.Build, out var carrots);
        var manager = carrots.Manager;
        Assert.True(Engine.RunUntil(() => Moles(carrots).Any(), 5));
        // Ends the mole stage once moles have shown, so sowing starts without tapping.
        manager.FinishStage();
        var seeds = Seeds(main, manager);
        var start = seeds.position;
        var plot = carrots.Holes[0].transform.position;

        // Lifts the seeds 0.4 above the plot mid-sowing; DropSeeds must go off there. Brought
        // back, the sowing must finish, so a single press yields progress 1.
        Hold(start, plot, () =>
        {
            Engine.Run(0.6f);
            EventSystem.PointerMove(ToScreen(plot + new Vector3(0, 0.4f)));
            Engine.Step(2);
            Assert.False(seeds.GetComponent<SeedBehaviour>().DropSeeds.activeSelf);
            EventSystem.PointerMove(ToScreen(plot));
            Engine.Run(0.5f);
        });
        Assert.Equal(1, manager.Stages[1].CurrentProgress);

        Assert.True(main.WaitIdle());
        // After release on hole 1, the seeds stay over it. Progress is still 1 right away, reaches
        // 2 within 1 s, and only then do the seeds return to their start.
        Drag(seeds, carrots.Holes[1], 0.2f, 0.3f);
        Engine.Run(0.3f);
        Assert.Equal(carrots.Holes[1].transform.position.x, seeds.position.x, 3);
        Assert.Equal(1, manager.Stages[1].CurrentProgress);
        Assert.True(Engine.RunUntil(() => manager.Stages[1].CurrentProgress == 2, 1));
        Assert.True(Engine.RunUntil(() => main.IsIdle && seeds.position == start, 2));

        // A plot that stays after its sowing is sown once, however long the seeds stay on it.
        var other = Obj("Plot", manager.gameObject, 0, -0.6f, -0.2f);
        other.tag = "Dropzone";
        Box(other, 0.3f, 0.2f);
        int drops = 0;
        other.AddComponent<Dropzone>().OnDropEvent.AddListener(() => drops++);
        Engine.Run(0.1f);
        Hold(start, other.transform.position, () =>
        {
            Engine.Run(1.5f);
            Assert.Equal(1, drops);
        });
    }

    /// <summary>
    /// Only moles whose own GameObject is active.
    /// </summary>
    static IEnumerable<GameObject> Moles(CarrotsScene carrots) => carrots.Holes.Select(h => h.Mole).Where(m => m.activeSelf);

    // The seeds the hand leaves under SeedsHolder.
    static Transform Seeds(MainScene main, CarrotsSceneManager manager)
    {
        Assert.True(Engine.RunUntil(() => main.IsIdle && manager.SeedsHolder.transform.childCount == 1, 5));
        return manager.SeedsHolder.transform.GetChild(0);
    }

    // Presses at from, drags to to, runs held there with the pointer down, releases.
    static void Hold(Vector3 from, Vector3 to, Action held)
    {
        // Ten lerp steps of one engine step each, so held runs with the pointer already at to.
        EventSystem.PointerDown(ToScreen(from));
        for (int i = 1; i <= 10; i++)
        {
            EventSystem.PointerMove(ToScreen(Vector3.Lerp(from, to, i / 10f)));
            Engine.Step();
        }
        held();
        EventSystem.PointerUp(ToScreen(to));
        Engine.Step();
    }
}
