/*
 * Builds the milk scene's object graph and plays it end to end in one xUnit test. MilkScene.Build
 * wires the cow with its hay and can dropzones, two empty cans under one holder, a can basket and
 * a bottle basket, and a table with three bottles, with stage targets 1, 2, 2 and 4. The test
 * feeds hay, fills each can with two taps on the cow's tap, drags both full cans to the can
 * basket, then fills each of the three bottles and drags it to the basket. Settle waits for idle
 * between steps, and Animate plays each animation state for one second before Idle.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SceneKit;

// The Milk scene as its scene file would join it: the cow with its hay and can dropzones, the
// empty cans, the can basket, the table with its empty bottles, and the basket.
public sealed class MilkScene
{
    public MilkSceneManager Manager;
    public Cow Cow;
    public Table Table;
    public GameObject Hay;
    public Basket CanBasket, Basket;

    public static MilkScene Build(MainScene main)
    {
        var scene = new MilkScene();
        var root = Obj("MilkScene", main.Root, active: false);
        var manager = scene.Manager = root.AddComponent<MilkSceneManager>();
        manager.SceneHolder = main.Holder;
        manager.Stages = new List<SceneStage>();
        // Stage targets in order: hay eaten, cans filled, cans delivered, bottles delivered.
        foreach (var count in new[] { 1, 2, 2, 4 }) manager.Stages.Add(new SceneStage { ProgressToDone = count });
        manager.Character = Obj("Character", root, 0, 0, -2, false);
        manager.Rays = Obj("Rays", root, 0, 0, -1.5f, false);
        manager.SpawnPrefab = Obj("Spawn", root, active: false).transform;
        scene.Basket = AddBasket(root, manager, new Vector3(1.1f, -0.6f, -2), new Vector3(3, -0.6f, -2));
        manager.Basket = scene.Basket.Reset;
        scene.CanBasket = AddBasket(root, manager, new Vector3(1.2f, 0.3f, -2), new Vector3(3, 0.3f, -2));
        manager.CanBasket = scene.CanBasket.Reset;

        var cow = scene.Cow = manager.Cow = Add<Cow>(root, "Cow", -0.6f, 0.2f, -1);
        cow.SceneManager = manager;
        // Hidden when the scene resets.
        cow.IsDisableOnReset = true;
        cow.Animator = cow.gameObject.AddComponent<Animator>();
        cow.Collider2D = Box(cow.gameObject, 0.8f, 0.5f);
        cow.gameObject.AddComponent<MouseDownBehaviour>().MouseDown.AddPersistentListener(cow.OnClick);
        cow.Move = Mover(cow.gameObject, new Vector3(-3, 0.2f, -1));
        // The hay zone starts active and the can zone inactive; after eating, the test expects the
        // two to have swapped.
        cow.HayDropzone = Zone(cow.gameObject, "HayDropzone", 0.3f, true);
        cow.HayDropzone.OnDropEvent.AddPersistentListener(cow.Eat);
        cow.CanDropzone = Zone(cow.gameObject, "CanDropzone", -0.1f, false);
        // On a can drop the dragged can is switched off first, then the empty can is shown on the
        // cow.
        cow.CanDropzone.OnDropEvent.AddPersistentListener(cow.CanDropzone, z => z.SetActiveDragItem(false));
        cow.CanDropzone.OnDropEvent.AddPersistentListener(cow.ShowEmptyCan);
        cow.Can = Obj("Can", cow.gameObject, -0.1f, -0.3f, -0.4f, false);
        cow.Tap = Obj("Tap", cow.gameObject, 0, -0.1f, -0.6f, false);
        Box(cow.Tap, 0.2f, 0.1f);
        cow.Milk = Obj("Milk", cow.gameObject, active: false);
        cow.CanHint = Obj("CanHint", cow.gameObject, active: false);
        cow.SpawnParticles = Obj("Particles", root, active: false);
        cow.FullCanPrefab = Item(root, "FullCan", -0.3f, -0.5f, false).gameObject;
        // Full cans appear at (0.2, 0.6) and (0.5, 0.6); the test drags from these spots to the
        // can basket.
        cow.FullCanPositions = new List<Transform> { Obj("CanPlace0", root, 0.2f, 0.6f).transform, Obj("CanPlace1", root, 0.5f, 0.6f).transform };

        scene.Hay = Item(root, "Hay", 0.9f, 0.6f, true).gameObject;
        scene.Hay.tag = "Hay";
        var cans = manager.CansHolder = Add<Reset>(root, "Cans", 0.9f, -0.6f, 0, false);
        cans.IsDisableOnReset = true;
        manager.Hans = new List<Reset> { Item(cans.gameObject, "Can0", -0.2f, 0, true), Item(cans.gameObject, "Can1", 0.2f, 0, true) };

        // The table starts inactive and is expected to be on once stage 2 is done.
        var table = scene.Table = manager.Table = Add<Table>(root, "Table", 0, 0, 0, false);
        table.IsDisableOnReset = true;
        table.SceneManager = manager;
        table.BottleAnimator = table.gameObject.AddComponent<Animator>();
        table.Basket = scene.Basket.transform;
        table.EmptyBottle = Zone(table.gameObject, "EmptyBottle", 0.3f, true);
        table.EmptyBottle.OnDropEvent.AddPersistentListener(table.EmptyBottle, z => z.SetActiveDragItem(false));
        // As with the can zone, the dragged bottle is switched off before FillBottle runs.
        table.EmptyBottle.OnDropEvent.AddPersistentListener(table.FillBottle);
        table.FullBottlePrefab = Item(table.gameObject, "FullBottle", 0, 0.3f, false).gameObject;
        for (int i = 0; i < 3; i++)
        {
            // Bottles start at x -1.2, -0.9 and -0.6; full bottles go to places at x 0, 0.3 and
            // 0.6.
            table.TableCans.Add(Item(table.gameObject, "Bottle" + i, -1.2f + 0.3f * i, -0.3f, true));
            table.FullBottlePositions.Add(Obj("BottlePlace" + i, table.gameObject, 0.3f * i, -0.3f).transform);
        }

        main.AddScene(ShopItemType.Milk, root);
        return scene;
    }

    /// <summary>
    /// Adds a child at (0.1, y, -0.5) with a 0.3 by 0.2 box and a Dropzone on it.
    /// </summary>
    static Dropzone Zone(GameObject parent, string name, float y, bool active)
    {
        var go = Obj(name, parent, 0.1f, y, -0.5f, active);
        Box(go, 0.3f, 0.2f);
        return go.AddComponent<Dropzone>();
    }

    // A draggable thing that goes back when dropped beside a dropzone.
    static Reset Item(GameObject parent, string name, float x, float y, bool active)
    {
        // Items sit at z -1 with a 0.15 square box, and the returned Reset is the handle the scene
        // stores.
        var go = Obj(name, parent, x, y, -1, active);
        Renderer(go);
        Box(go, 0.15f, 0.15f);
        go.AddComponent<DragBehaviour>().IsReturnOnFail = true;
        return go.AddComponent<Reset>();
    }
}

public class MilkTests : GameTest
{
    [Fact]
    public void TheCowEatsTheHayGivesTwoCansAndTheBottlesFillTheBasketToLevelDone()
    {
        var main = Open(MilkScene.Build, out var milk);
        var cow = milk.Cow;
        Settle(main);
        // Gives the opening moves time to finish before the first drag.
        Engine.Run(1.5f);

        Drag(milk.Hay.transform, cow.HayDropzone);
        // Dropping hay only fires the IsEat trigger; the eating itself finishes when the Eat state
        // is played.
        Assert.Contains("IsEat", cow.Animator.triggers);
        Animate(cow.Animator, "Eat");
        Settle(main);
        Assert.False(milk.Hay.activeSelf);
        Assert.Equal(1, milk.Manager.Stages[0].CurrentProgress);
        Assert.True(cow.CanDropzone.gameObject.activeSelf);
        Assert.False(cow.HayDropzone.gameObject.activeSelf);

        for (int i = 0; i < 2; i++)
        {
            Drag(milk.Manager.Hans[i], cow.CanDropzone);
            Assert.True(cow.Can.activeSelf);
            Assert.False(milk.Manager.Hans[i].gameObject.activeSelf);
            for (int tap = 0; tap < 2; tap++)
            {
                Tap(cow.Tap.transform.position);
                Animate(cow.Animator, "FillCan");
                Settle(main);
                // Stage 1 moves only on the second tap of each can: first can 0 then 1, second can
                // 1 then 2.
                Assert.Equal(i + tap, milk.Manager.Stages[1].CurrentProgress);
            }
            // A can that is full is taken off the cow before the next one is dropped.
            Assert.False(cow.Can.activeSelf);
        }

        for (int i = 0; i < 2; i++)
        {
            Settle(main);
            // Drags from where a full can appears into the can basket; stage 2 counts 1, then 2.
            Drag(cow.FullCanPositions[i].position, milk.CanBasket.transform.position);
            Engine.Run(1);
            Assert.Equal(i + 1, milk.Manager.Stages[2].CurrentProgress);
        }

        Settle(main);
        Assert.True(milk.Table.gameObject.activeSelf);
        Assert.True(milk.Basket.gameObject.activeSelf);
        for (int i = 0; i < 3; i++)
        {
            Drag(milk.Table.TableCans[i], milk.Table.EmptyBottle);
            Animate(milk.Table.BottleAnimator, "Fill");
            Settle(main);
            // The empty-bottle zone is on again after each fill, ready for the next bottle.
            Assert.True(milk.Table.EmptyBottle.gameObject.activeSelf);
            Drag(milk.Table.FullBottlePositions[i].position, milk.Basket.transform.position);
            Engine.Run(1);
            Assert.Equal(i + 1, milk.Manager.Stages[3].CurrentProgress);
        }
        // Three bottles give progress 3, and the fourth point arrives within 2 seconds without
        // further input.
        Assert.True(Engine.RunUntil(() => milk.Manager.Stages[3].CurrentProgress == 4, 2));
        Assert.Equal(new Vector3(0.7f, 0.7f, 1), milk.Basket.transform.localScale);

        AssertLevelDone(main, milk.Manager.gameObject);
    }

    // Lets what the last step started begin, then waits until nothing holds the input.
    static void Settle(MainScene main)
    {
        // Two frames let what was started run, then the wait for idle, then one more frame.
        Engine.Step(2);
        Assert.True(main.WaitIdle());
        Engine.Step();
    }

    // The host plays the state the animation runs in, then the Idle it ends in.
    static void Animate(Animator animator, string state)
    {
        animator.Play(state);
        Engine.Run(1);
        animator.Play("Idle");
    }
}
