using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SceneKit;

public class RulesTests : GameTest
{
    [Fact]
    public void AnAnimationReleasesOnlyTheInputBlockItTook()
    {
        var main = MainScene.Build();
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
    public void ARandomSceneCanBeAnyScene()
    {
        var main = MainScene.Build(m =>
        {
            m.AddScene(ShopItemType.Apple, Obj("ApplesScene", m.Root, active: false));
            m.AddScene(ShopItemType.Fish, Obj("FishScene", m.Root, active: false));
        });
        var picked = new HashSet<SceneHolderItem>();
        for (int i = 0; i < 40; i++)
        {
            main.Holder.SetRandomScene();
            picked.Add(main.Holder.CurrentScene);
        }
        Assert.Equal(2, picked.Count);
    }
}
