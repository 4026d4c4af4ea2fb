// Plain stand-in for the Unity engine: UnityEvent. Listeners wired in the inspector are
// "persistent": the host wires them with AddPersistentListener, RemoveAllListeners keeps them,
// and Instantiate points those on copied objects at the copies.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        sealed class PersistentCall
        {
            public Object Target;
            public Action<Object, object> Call;
        }

        List<PersistentCall> _persistent = new List<PersistentCall>();

        // The host's call for an inspector listener with a fixed argument or none:
        // event.AddPersistentListener(hen, h => h.OpenMouse(true)).
        public void AddPersistentListener<TTarget>(TTarget target, Action<TTarget> call) where TTarget : Object
        {
            _persistent.Add(new PersistentCall { Target = target, Call = (t, arg) => call((TTarget)t) });
        }

        protected void AddPersistentMethod(Delegate call)
        {
            if (call.Target is Object target)
            {
                var method = call.Method;
                _persistent.Add(new PersistentCall { Target = target, Call = (t, arg) => Call(method, t, arg) });
            }
            else
                _persistent.Add(new PersistentCall { Call = (t, arg) => call.DynamicInvoke(call.Method.GetParameters().Length == 0 ? null : new[] { arg }) });
        }

        static void Call(MethodInfo method, Object target, object arg)
        {
            try { method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Engine.Rethrow(e); }
        }

        protected void InvokePersistent(object arg)
        {
            foreach (var p in _persistent.ToArray())
                if (p.Target is null || p.Target) p.Call(p.Target, arg);
        }

        internal UnityEventBase Copy(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var p in _persistent)
                copy._persistent.Add(new PersistentCall { Target = p.Target is null ? null : remap(p.Target), Call = p.Call });
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { _calls.Add(call); }
        public void RemoveAllListeners() { _calls.Clear(); }
        public void AddPersistentListener(UnityAction call) { AddPersistentMethod(call); }

        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var call in _calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _calls.Add(call); }
        public void RemoveAllListeners() { _calls.Clear(); }
        public void AddPersistentListener(UnityAction<T0> call) { AddPersistentMethod(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var call in _calls.ToArray()) call(arg0);
        }
    }
}
