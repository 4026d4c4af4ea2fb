/*
 * Plays the Eggs level through EggsScene. Four worms are dragged, two to each hen, and after that
 * neither hen CanOpen. Three laid eggs are then dragged to the basket, each checked for its z, its
 * speed and that it moves. A final UpdateProgress call must not log a second LevelDone.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;

public class EggsTests : GameTest
{
    [Fact]
    public void WormsFeedTheHensTheyLayEggsAndTheEggsFillTheBasketToLevelDone()
    {
        var main = Open(m => EggsScene.Build(m), out var eggs);
        Assert.True(Engine.RunUntil(() => eggs.Worms.transform.childCount == 1, 5));

        for (int i = 0; i < 4; i++)
        {
            // i/2 sends worms 0 and 1 to the first hen and worms 2 and 3 to the second.
            var hen = eggs.Hens[i / 2];
            Engine.RunUntil(() => eggs.Worms.transform.childCount == 1 && main.IsIdle, 5);
            var worm = eggs.Worms.transform.GetChild(0);
            Drag(worm, hen);
            Assert.Equal(i + 1, eggs.Manager.Stages[0].CurrentProgress);
        }
        Assert.False(eggs.Hens[0].CanOpen);
        Assert.False(eggs.Hens[1].CanOpen);

        for (int i = 0; i < 3; i++)
        {
            Assert.True(Engine.RunUntil(() => main.IsIdle && LaidEggs(eggs).Any(), 10));
            var egg = LaidEggs(eggs).First();
            Assert.Equal(-1f, egg.transform.position.z, 3);
            float speed = egg.GetComponent<Egg>().Speed;
            // The expected speeds are 0.5, 0.55 and 0.6 for eggs 0, 1 and 2.
            Assert.Equal(0.5f + i / 2f * 0.1f, speed, 3);
            var before = egg.transform.position;
            Engine.Step(5);
            // Five steps must move the laid egg before it is dragged.
            Assert.True(Vector3.Distance(before, egg.transform.position) > 0);
            Drag(egg, eggs.Basket);
            Engine.Run(1);
            Assert.Equal(i + 1, eggs.Manager.Stages[1].CurrentProgress);
        }
        Assert.All(eggs.Manager.BasketEggs, e => Assert.True(e.activeSelf));
        // A late progress after the last stage does not end the level again.
        eggs.Manager.UpdateProgress();

        AssertLevelDone(main, eggs.Manager.gameObject);
    }

    static System.Collections.Generic.IEnumerable<Egg> LaidEggs(EggsScene eggs)
    {
        // Every child of a hen that carries an Egg component counts as laid.
        return eggs.Hens.SelectMany(h => h.transform.Cast<Transform>()).Select(t => t.GetComponent<Egg>()).Where(e => e != null);
    }
}
