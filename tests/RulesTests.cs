/*
 * Checks game-wide rules on scenes built with SceneKit and run by Engine time steps. It covers
 * four cases: an animation releases only an input block it took itself, a drag whose return is cut
 * short still frees input, random scene picks reach each registered scene, and each smoke puff
 * starts part-faded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;

public class RulesTests : GameTest
{
    [Fact]
    public void AnAnimationReleasesOnlyTheInputBlockItTook()
    {
        var main = MainScene.Build();
        // The free curve has IsBlockInput off, so the block set by GameManager.BlockInput must
        // outlive its run. The blocking curve keeps its setting and is expected to end the block
        // when it finishes.
        var free = Curve(Obj("Free", main.Root), Vector3.zero, Vector3.one, 0.2f);
        free.IsBlockInput = false;
        var blocking = Curve(Obj("Blocking", main.Root), Vector3.zero, Vector3.one, 0.2f);

        GameManager.BlockInput();
        free.StartAnimate();
        Engine.Run(0.5f);
        Assert.Equal(Vector3.one, free.transform.position);
        Assert.True(GeneralSettings.IsBlockInput);

        blocking.StartAnimate();
        Engine.Run(0.5f);
        Assert.False(GeneralSettings.IsBlockInput);
    }

    [Fact]
    public void AReturnCutShortStillFreesTheInput()
    {
        DragBehaviour drag = null;
        MainScene.Build(m =>
        {
            var item = Obj("Item", m.Root, -1, 0, -5);
            Box(item);
            drag = item.AddComponent<DragBehaviour>();
            drag.IsReturnOnFail = true;
        });
        // The drop point has no dropzone, so the drop fails and IsReturnOnFail starts a return
        // that keeps input blocked. Deactivating the item mid-return must still clear the block.
        Drag(new Vector3(-1, 0), new Vector3(-1, -0.8f));
        Assert.True(GeneralSettings.IsBlockInput);
        drag.gameObject.SetActive(false);
        Assert.False(GeneralSettings.IsBlockInput);
    }

    [Fact]
    public void ARandomSceneCanBeAnyScene()
    {
        var main = MainScene.Build(m =>
        {
            m.AddScene(ShopItemType.Apple, Obj("ApplesScene", m.Root, active: false));
            m.AddScene(ShopItemType.Fish, Obj("FishScene", m.Root, active: false));
        });
        var picked = new HashSet<SceneHolderItem>();
        // With two scenes at even odds, the chance of forty draws missing one is 2 × 0.5^40, so
        // both should appear.
        for (int i = 0; i < 40; i++)
        {
            main.Holder.SetRandomScene();
            picked.Add(main.Holder.CurrentScene);
        }
        Assert.Equal(2, picked.Count);
    }

    [Fact]
    public void EverySmokePuffFadesIn()
    {
        HoneyScene honey = null;
        var main = MainScene.Build(m =>
        {
            honey = HoneyScene.Build(m);
            var smoker = honey.Manager.Smoker;
            smoker.BeeList = honey.Manager.Bees.Take(2).ToList();
            smoker.SceneManager = honey.Manager;
            smoker.MoveScript = Mover(smoker.gameObject, new Vector3(3, 0, -2));
            smoker.Smoke.gameObject.SetActive(true);
        });
        main.Holder.OpenScene();
        Engine.Run(3);
        var smoker = honey.Manager.Smoker;
        var puff = smoker.Smoke.Sprites[0];
        smoker.OnDrop();
        for (int bee = 0; bee < 2; bee++)
        {
            smoker.OnClick();
            Engine.Step();
            // One step after each click the puff alpha must sit between 0.1 and 0.5, partly shown.
            // The 3.2 seconds let each puff finish before the next bee.
            Assert.InRange(puff.color.a, 0.1f, 0.5f);
            Engine.Run(3.2f);
        }
    }
}
