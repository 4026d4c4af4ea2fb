using System;
using UnityEngine;
using static SceneKit;

// Starts the game as Unity would: builds the main scene with the Eggs mini-game, runs frames and
// taps as a player would, and prints the game's own log.
public static class Program
{
    static void Say(string text)
    {
        Console.WriteLine("== " + text);
    }

    public static void Main()
    {
        NewWorld();
        EggsScene eggs = null;
        var main = MainScene.Build(m => eggs = EggsScene.Build(m));
        Engine.Run(0.5f);
        Say(string.Format("start screen: music \"{0}\", coins {1}", main.Sound.BackgroundAudio.clip.name, main.Shop.CurrentCoins));

        Say("tap Play");
        Tap(main.PlayButton);
        var character = main.Holder.CurrentScene.Character;
        main.WaitIdle();
        Say(string.Format("menu: {0} walked in and offers its scene; music \"{1}\"", character.name, main.Sound.BackgroundAudio.clip.name));

        Say("tap the cloud");
        Tap(character.Cloud.transform.position);
        Engine.RunUntil(() => eggs.Worms.transform.childCount > 0, 10);
        Say(string.Format("Eggs scene open, stage 1: a worm to feed the hens ({0} worm)", eggs.Worms.transform.childCount));

        Say("tap Return");
        main.WaitIdle();
        Tap(main.ReturnButton.transform.position);
        main.WaitIdle();
        Say(string.Format("back in the menu: {0} walks in; coins {1}", main.Holder.CurrentScene.Character.name, main.Shop.CurrentCoins));
    }
}
