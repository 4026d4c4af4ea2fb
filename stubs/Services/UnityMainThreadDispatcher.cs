// Plain stand-in for the UnityMainThreadDispatcher service, which can't be reached here: actions
// queued from any thread run in order on the next frame's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher _instance;

    private readonly Queue<Action> _actions = new Queue<Action>();

    public static UnityMainThreadDispatcher Instance()
    {
        if (_instance == null)
            _instance = FindObjectOfType<UnityMainThreadDispatcher>();

        if (_instance == null)
            _instance = new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();

        return _instance;
    }

    public void Enqueue(Action action)
    {
        lock (_actions)
        {
            _actions.Enqueue(action);
        }
    }

    /// <summary>
    /// Actions queued while these run wait for the next frame.
    /// </summary>
    private void Update()
    {
        Action[] actions;
        lock (_actions)
        {
            if (_actions.Count == 0)
                return;

            actions = _actions.ToArray();
            _actions.Clear();
        }

        foreach (var action in actions)
        {
            action();
        }
    }
}
