using System.Linq;
using System.Reflection;
using UnityEngine;
using static SceneKit;

// Parts several mini-game scenes share, joined as their inspector would.
public static class SceneParts
{
    // The hand that offers items: its show/hide animation comes first (the hand plays it on
    // enable), then the hand with its item position and the private fields the inspector sets.
    public static HandController AddHand(GameObject root, float x, float y, float z, float itemY = 0)
    {
        var go = Obj("Hand", root, x, y, z, false);
        var animation = go.AddComponent<AnimationBehaviour>();
        animation.Animations = Animated(go, "Show", "Hide").clips.ToArray();
        var hand = go.AddComponent<HandController>();
        hand.ItemPosition = Obj("ItemPosition", go, 0, itemY).transform;
        foreach (var (name, value) in new (string, object)[] { ("_transform", go.transform), ("_animationBehaviour", animation), ("_spriteRenderer", Renderer(go)) })
            typeof(HandController).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hand, value);
        return hand;
    }
}
