using System;
using UnityEngine;
using UnityEngine.EventSystems;

// The host's part of building and playing a scene, as Unity's editor and player would: objects
// made under an inactive root and wired as the inspector would, then loaded; the pointer pressed,
// dragged and released at world points through the engine stand-in's input.
public static class SceneKit
{
    // A new start of the game: an empty world, the game's statics as at launch.
    public static void NewWorld()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        GeneralSettings.IsBlockInput = false;
        BorderFit.PositionX = 0;
        GeneralSettings.ScreenDifference = 0;
        Screen.width = 1920;
        Screen.height = 1080;
    }

    public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(GameObject parent, string name, float x = 0, float y = 0, float z = 0, bool active = true) where T : Component
    {
        return Obj(name, parent, x, y, z, active).AddComponent<T>();
    }

    public static BoxCollider2D Box(GameObject go, float width = 0.2f, float height = 0.2f, bool trigger = true)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    public static Sprite Sprite(string name, float width = 0.2f, float height = 0.2f)
    {
        return new Sprite { name = name, bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0)) };
    }

    public static SpriteRenderer Renderer(GameObject go, string sprite = null)
    {
        var renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Sprite(sprite ?? go.name);
        return renderer;
    }

    // A tappable object: its collider and a MouseDownBehaviour calling onTap.
    public static MouseDownBehaviour Button(GameObject go, Action onTap, float width = 0.3f, float height = 0.2f)
    {
        Box(go, width, height);
        var button = go.AddComponent<MouseDownBehaviour>();
        button.MouseDown.AddPersistentListener(() => onTap());
        return button;
    }

    public static AnimationCurveBehaviour Curve(GameObject go, Vector3 origin, Vector3 target, float duration = 0.5f,
        AnimationCurveType type = AnimationCurveType.Position)
    {
        var curve = go.AddComponent<AnimationCurveBehaviour>();
        curve.Type = type;
        curve.Origin = origin;
        curve.Target = target;
        curve.Duration = duration;
        return curve;
    }

    public static Move Mover(GameObject go, Vector3 target, float speed = 3f)
    {
        var move = go.AddComponent<Move>();
        move.MovePosition = target;
        move.Speed = speed;
        return move;
    }

    public static Animation Animated(GameObject go, params string[] clips)
    {
        var animation = go.AddComponent<Animation>();
        foreach (var name in clips) animation.AddClip(new AnimationClip { length = 0.3f }, name);
        return animation;
    }

    public static ProgressBarBehaviour AddProgressBar(GameObject root)
    {
        var bar = Add<ProgressBarBehaviour>(root, "ProgressBar", 0, 0.9f, -4, false);
        bar.AnimationCurveBehaviour = Curve(bar.gameObject, new Vector3(0, 1.3f, -4), new Vector3(0, 0.9f, -4), 0.3f);
        bar.MaskTransform = Obj("Mask", bar.gameObject).transform;
        return bar;
    }

    // A mini-game's basket: its dropzone takes the produce onto three slots.
    public static Basket AddBasket(GameObject root, BaseSceneManager manager, Vector3 start, Vector3 leave)
    {
        var go = Obj("Basket", root, start.x, start.y, start.z);
        var reset = go.AddComponent<Reset>();
        reset.IsDisableOnReset = true;
        Mover(go, leave);
        Box(go, 0.5f, 0.3f);
        var basket = go.AddComponent<Basket>();
        basket.Reset = reset;
        basket.SceneManager = manager;
        basket.Dropzone = go.AddComponent<Dropzone>();
        basket.Arrow = Obj("Arrow", go, 0, 0.3f, active: false);
        basket.MovePosition = Obj("Above", go, 0, 0.3f).transform;
        for (int i = 0; i < 3; i++)
            basket.Items.Add(Add<Reset>(go, "Slot" + i, -0.1f + 0.1f * i, 0.05f, -0.2f));
        return basket;
    }

    // The editor saved OnValidate's values with the scene; then Unity loads it.
    public static void Load(GameObject root)
    {
        Engine.Validate(root);
        root.SetActive(true);
    }

    public static Vector2 ToScreen(Vector3 world)
    {
        return Camera.main.WorldToScreenPoint(world);
    }

    public static void Tap(Vector3 world)
    {
        EventSystem.Tap(ToScreen(world));
    }

    public static void Tap(Component target)
    {
        Tap(target.transform.position);
    }

    // Presses at from, moves to to over the given seconds of frames, holds there, releases.
    public static void Drag(Vector3 from, Vector3 to, float seconds = 0.2f, float hold = 0f)
    {
        EventSystem.PointerDown(ToScreen(from));
        int steps = Math.Max(1, (int)(seconds / Engine.DeltaTime));
        for (int i = 1; i <= steps; i++)
        {
            EventSystem.PointerMove(ToScreen(Vector3.Lerp(from, to, i / (float)steps)));
            Engine.Step();
        }
        Engine.Run(hold);
        EventSystem.PointerUp(ToScreen(to));
        Engine.Step();
    }

    public static void Drag(Component item, Component onto, float seconds = 0.2f, float hold = 0f)
    {
        Drag(item.transform.position, onto.transform.position, seconds, hold);
    }
}
