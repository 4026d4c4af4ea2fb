/*
 * Builds the fishing scene for a given catch count and fish types, and tests catching and
 * respawning. Two stages share the same target: fish caught, then ships dragged to the basket. The
 * water's MouseDownBehaviour is the rod button, and each distinct fish type gets one BoardShip on
 * the board's FishList. Every fish starts at one edge, swims toward the other and meets a Respawn
 * box past it. FishComing lets the test tap only when a fish will be under the rod.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;

// The Fish scene as its scene file would join it: the water (the rod button), the boat and rod,
// the fish and respawn edges, the board with its fish list and ships, the basket and the bar.
public sealed class FishScene
{
    public FishSceneManager Manager;
    public Boat Boat;
    public FishList List;
    public Basket Basket;
    public Vector3 Water = new Vector3(0, -0.8f, 0);

    public static FishScene Build(MainScene main, int catches, params FishType[] fishes)
    {
        var scene = new FishScene();
        var root = Obj("FishScene", main.Root, active: false);
        var manager = scene.Manager = root.AddComponent<FishSceneManager>();
        manager.SceneHolder = main.Holder;
        // Both stages need the same count: as many ships reach the basket as fish were caught.
        manager.Stages = new List<SceneStage> { new SceneStage { ProgressToDone = catches }, new SceneStage { ProgressToDone = catches } };
        manager.Character = Obj("Character", root, 0, 0, -2, false);
        manager.Rays = Obj("Rays", root, 0, 0, -1.5f, false);
        manager.ProgressBar = AddProgressBar(root);
        manager.Background2 = Obj("Background2", root, 0, 0, 1, false);
        manager.Crab = Add<Reset>(root, "Crab", -1.2f, -0.8f, -1, false);
        manager.Crab.IsDisableOnReset = true;
        scene.Basket = AddBasket(root, manager, new Vector3(0, -2, -4), new Vector3(3, -0.63f, -4));
        manager.Basket = scene.Basket.Reset;

        var board = manager.Board = Add<Board>(root, "Board", 1.3f, 0.5f, -3.4f);
        board.SceneManager = manager;
        Mover(board.gameObject, new Vector3(0.9f, 0.3f, -3.4f));
        var list = scene.List = manager.FishList = Add<FishList>(board.gameObject, "FishList", 0, 0.2f, -0.1f);
        list.Transform = list.transform;
        list.CounterText = Add<TextMesh>(board.gameObject, "Counter", 0, 0.4f);
        list.Plane = Mover(Obj("Plane", list.gameObject), Vector3.zero, 2);
        list.PlaneTransform = list.Plane.transform;
        list.Plane.OnMoveDone.AddPersistentListener(list.OnMoveDone);
        list.FishPoint = list.FishFlipPoint = Obj("FishPoint", board.gameObject, 0, 0.2f, -1).transform;
        // One ship per type, so Perch, Carp, Pike makes three, while repeated types share one.
        foreach (var type in fishes.Distinct())
        {
            var ship = Add<BoardShip>(root, type + "Ship", active: false);
            ship.Transform = ship.transform;
            ship.Sprites = new[] { Renderer(ship.gameObject) };
            ship.Collider2D = Box(ship.gameObject, 0.25f, 0.18f);
            ship.Collider2D.enabled = false;
            ship.DragBehaviour = ship.gameObject.AddComponent<DragBehaviour>();
            ship.DragBehaviour.ClearParent = false;
            ship.DragBehaviour.IsReturnOnFail = true;
            // A successful drop takes the ship off the list; the test asserts it is gone.
            ship.DragBehaviour.OnSccessfullDropEvent.AddPersistentListener(ship, s => list.Remove(s));
            list.FishItems.Add(new FishListItem { Type = type, Item = ship });
        }

        var water = Obj("Water", root, 0, -0.4f);
        Box(water, 3.6f, 1.2f, false);
        var boat = scene.Boat = manager.Boat = Add<Boat>(root, "Boat", 0, 0.6f, -1.5f);
        boat.SceneManager = manager;
        boat.Board = board;
        boat.FishBoard = list;
        boat.RodButton = water.AddComponent<MouseDownBehaviour>();
        var rod = boat.FishRod = Add<FishRodBehaviour>(boat.gameObject, "Rod", 0, -0.25f, -0.5f);
        rod.tag = "FishRod";
        Box(rod.gameObject, 0.15f, 0.1f);
        rod.Boat = boat;
        rod.FishPoint = Obj("FishPoint", rod.gameObject, 0, -0.05f).transform;

        var pond = Obj("Fishes", root);
        for (int i = 0; i < fishes.Length; i++)
        {
            // Every third fish (i = 2, 5, …) starts at x -1.7 heading right; the rest start at 1.7
            // heading left.
            bool flip = i % 3 == 2;
            var fish = Add<Fish>(pond, fishes[i].ToString(), flip ? -1.7f : 1.7f, -0.3f, -1, false);
            fish.Type = fishes[i];
            fish.IsFlip = flip;
            fish.MoveDirection = flip ? Vector3.right : Vector3.left;
            fish.IsDisableOnReset = true;
            fish.Parent = pond.transform;
            Renderer(fish.gameObject);
            fish.BoxCollider2D = Box(fish.gameObject, 0.3f, 0.15f);
            // The collider the rod turned off comes back when the fish is put back.
            fish.OnReset.AddPersistentListener(fish.BoxCollider2D, b => b.enabled = true);
            boat.FishList.Add(fish);
        }
        foreach (var x in new[] { -2.1f, 2.1f })
            Box(Obj("Respawn", pond, x, -0.3f), 0.2f, 1).tag = "Respawn";

        main.AddScene(ShopItemType.Fish, root);
        return scene;
    }

    // A swimming fish that the rod, cast straight down now, meets about 1.3 s later.
    public bool FishComing()
    {
        // Projects x 1.3 s ahead and needs it within 0.05 of 0. A fish at x 0.65 heading left at
        // speed 0.5 gives 0.65 − 0.65 = 0, so it counts.
        return Boat.FishList.Any(f => f.gameObject.activeSelf && f.BoxCollider2D.enabled
            && Mathf.Abs(f.transform.position.x + f.MoveDirection.x * f.Speed * 1.3f) < 0.05f);
    }
}

public class FishTests : GameTest
{
    [Fact]
    public void TapsCastTheRodCaughtFishStackOnTheListThenGoDraggedIntoTheBasketToLevelDone()
    {
        var main = Open(m => FishScene.Build(m, 3, FishType.Perch, FishType.Carp, FishType.Pike), out var fish);
        var stage1 = fish.Manager.Stages[0];

        for (int i = 0; i < 3; i++)
        {
            // Waits up to 20 s for a fish in line, then taps the water.
            Assert.True(Engine.RunUntil(() => main.IsIdle && fish.FishComing(), 20));
            Tap(fish.Water);
            Assert.True(fish.Boat.FishRod.IsMove);
            Assert.True(Engine.RunUntil(() => fish.Boat.IsFishCatch, 3));
            // The caught fish is the one currently parented under the rod.
            var caught = fish.Boat.FishList.Single(f => f.transform.parent == fish.Boat.FishRod.transform);
            Assert.True(Engine.RunUntil(() => stage1.CurrentProgress == i + 1, 5));
            // The caught fish is back at its edge of the water, to come round again.
            Assert.Equal(caught.Parent, caught.transform.parent);
            Assert.True(Vector3.Distance(caught.Position, caught.transform.position) < 0.05f);
            Assert.True(caught.BoxCollider2D.enabled);
            Assert.Equal(i + 1, fish.List.Items.Count);
            Assert.Equal((i + 1).ToString(), fish.List.CounterText.text);
            // The bar shows (i+1)/3 after each catch.
            Assert.Equal((i + 1) / 3f, fish.Manager.ProgressBar.MaskTransform.localScale.x, 3);
        }
        var ships = fish.List.Items.ToList();
        // The newest at the top of the list, each older one a row lower.
        for (int i = 0; i < 3; i++)
            Assert.Equal(fish.List.transform.position.y - 0.2f * (2 - i), ships[i].transform.position.y, 3);
        Assert.False(fish.Boat.RodButton.gameObject.activeSelf);
        Assert.All(ships, s => Assert.True(s.Collider2D.enabled));

        var stage2 = fish.Manager.Stages[1];
        // Dragging index 1 first removes a ship from the middle of the list.
        foreach (var i in new[] { 1, 0, 2 })
        {
            Assert.True(main.WaitIdle());
            Drag(ships[i], fish.Basket);
            Assert.DoesNotContain(ships[i], fish.List.Items);
            // The plane of the list unblocks the input before the fish lands in the basket.
            Assert.True(Engine.RunUntil(() => main.IsIdle && stage2.CurrentProgress == 3 - fish.List.Items.Count, 5));
        }
        Assert.Equal("0", fish.List.CounterText.text);

        AssertLevelDone(main, fish.Manager.gameObject);
    }

    [Fact]
    public void AFishThatSwimsPastReachesRespawnAndComesRoundAgain()
    {
        var main = Open(m => FishScene.Build(m, 1, FishType.Perch), out var fish);
        var perch = fish.Boat.FishList[0];
        Assert.True(Engine.RunUntil(() => perch.gameObject.activeSelf, 5));
        // The perch appears, swims to the respawn, and goes inactive back at its start Position.
        Assert.True(Engine.RunUntil(() => !perch.gameObject.activeSelf, 10));
        Assert.Equal(perch.Position, perch.transform.position);
        Assert.True(Engine.RunUntil(() => perch.gameObject.activeSelf, 2));
        Engine.Step(10);
        // It comes back within 2 s and, being unflipped, is moving left after 10 steps.
        Assert.True(perch.transform.position.x < perch.Position.x);
    }
}
