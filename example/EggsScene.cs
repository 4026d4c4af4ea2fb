/*
 * Builds the Eggs mini-game as an inactive tree under the main scene's root and registers it with
 * the main scene as the Eggs item. EggsSceneManager is the hub: it gets two stages, the character,
 * rays, progress bar, basket, basket eggs, the egg prefab, the worm spawner and both hens. The
 * main scene must already be created, because AddScene uses its menu, holder and basket, and the
 * tree must be built before MainScene.Build loads the root, so it belongs in Build's addScenes
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

// The Eggs mini-game scene as its scene file would join it: two hens with their dropzones, the
// worm spawner and its worm, the egg, the basket and the progress bar.
public sealed class EggsScene
{
    public EggsSceneManager Manager;
    public ItemSpawner Worms;
    public List<Hen> Hens = new List<Hen>();
    public Basket Basket;

    public static EggsScene Build(MainScene main, int worms = 4, int eggs = 3)
    {
        var scene = new EggsScene();
        var root = Obj("EggsScene", main.Root, active: false);
        var manager = scene.Manager = root.AddComponent<EggsSceneManager>();
        manager.SceneHolder = main.Holder;
        // Stage one completes after `worms` units of progress and stage two after `eggs` units, 4
        // and 3 by default; their list index is their stage number, so worms come first.
        manager.Stages = new List<SceneStage> { new SceneStage { ProgressToDone = worms }, new SceneStage { ProgressToDone = eggs } };
        manager.Character = Obj("Character", root, 0, 0, -2, false);
        manager.Rays = Obj("Rays", root, 0, 0, -1.5f, false);
        manager.ProgressBar = AddProgressBar(root);
        scene.Basket = AddBasket(root, manager, new Vector3(0, -2, -5), new Vector3(3, -0.58f, -5));
        manager.Basket = scene.Basket.Reset;
        // One hidden basket egg per egg, 0.1 apart from x -0.1, so the default 3 eggs sit at -0.1,
        // 0 and 0.1, the same spots as the basket's three slots.
        for (int i = 0; i < eggs; i++)
            manager.BasketEggs.Add(Obj("BasketEgg" + i, scene.Basket.gameObject, -0.1f + 0.1f * i, 0.05f, -0.1f, false));
        manager.EggCollider = Obj("EggCollider", root, active: false);

        // The egg stays inactive as the prefab, and the manager and both hens share this one
        // object; a failed drag returns it to where it started.
        var egg = Obj("Egg", root, active: false);
        Renderer(egg);
        Box(egg, 0.15f, 0.15f);
        egg.AddComponent<DragBehaviour>().IsReturnOnFail = true;
        egg.AddComponent<Egg>();
        manager.EggPrefab = egg;

        for (int i = 0; i < 2; i++)
        {
            // The two hens sit at x -0.8 and 0.8; each gets its own egg position, hidden arrow and
            // 0.4 by 0.4 dropzone.
            var hen = Add<Hen>(root, "Hen" + i, -0.8f + 1.6f * i, 0.3f, -0.5f);
            hen.SceneManager = manager;
            hen.EggPrefab = egg;
            hen.Animator = hen.gameObject.AddComponent<Animator>();
            hen.EggPosition = Obj("EggPosition", hen.gameObject, 0.15f, -0.2f).transform;
            hen.Arrow = Obj("Arrow", hen.gameObject, 0, 0.3f, active: false);
            Box(hen.gameObject, 0.4f, 0.4f);
            hen.Dropzone = hen.gameObject.AddComponent<Dropzone>();
            // A drop on this hen calls this hen's OnWormDrop, but only for drag items whose Type
            // matches the dropzone's.
            hen.Dropzone.OnDropEvent.AddPersistentListener(hen.OnWormDrop);
            manager.Chickens.Add(hen);
            scene.Hens.Add(hen);
        }

        var wormSpawner = scene.Worms = Add<ItemSpawner>(root, "Worms", 0, -0.5f, -3, false);
        // The spawner has one spawn point, equal to its own local position, and it does not spawn
        // on its own.
        wormSpawner.IsSpawnManually = true;
        wormSpawner.Positions.Add(new Vector3(0, -0.5f, -3));
        var worm = Obj("Worm", root, active: false);
        Renderer(worm);
        Box(worm, 0.15f, 0.1f);
        var wormDrag = worm.AddComponent<DragBehaviour>();
        wormDrag.IsReturnOnFail = true;
        wormDrag.ClearParent = false;
        // Starting to drag a worm calls OpenMouth(true) on the manager; ClearParent is off, so the
        // worm keeps its parent while dragged.
        wormDrag.OnBeginDragEvent.AddPersistentListener(manager, m => m.OpenMouth(true));
        var wormScript = worm.AddComponent<Worm>();
        wormScript.EggsSceneManager = manager;
        wormScript.Arrow = Obj("Arrow", worm, 0, 0.2f, active: false);
        wormSpawner.Prefab = worm;
        manager.WormSpawner = wormSpawner;

        // The main scene adds a menu character, Eggs produce in the menu basket and a holder entry
        // pointing at this root.
        main.AddScene(ShopItemType.Eggs, root);
        return scene;
    }
}
