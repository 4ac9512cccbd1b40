// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent) (engine not available here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Events run persistent calls found by reflection, then runtime listeners in the order they
    /// were added.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener set up in a prefab: a method (no parameter, or the event's argument) on a target component.
    [Serializable]
    internal class PersistentCall
    {
#pragma warning disable CS0649 // set by the prefab loader
        public Object m_Target;
        public string m_MethodName;
#pragma warning restore CS0649
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Calls;

        internal List<Delegate> Calls => m_Calls ??= new List<Delegate>();

        public void RemoveAllListeners() => Calls.Clear();

        // Persistent calls run first, then a snapshot of the runtime listeners.
        internal Delegate[] RunPersistent(Type argType, object arg)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var p in m_PersistentCalls ?? new List<PersistentCall>())
            {
                if (p.m_Target == null || string.IsNullOrEmpty(p.m_MethodName)) continue;
                var t = p.m_Target.GetType();
                // Unity stores each persistent call's argument mode, but this stub picks an
                // overload by name: first one taking the event's argument type, otherwise one with
                // no parameters.
                var m = (argType == null ? null : t.GetMethod(p.m_MethodName, flags, null, new[] { argType }, null))
                    ?? t.GetMethod(p.m_MethodName, flags, null, Type.EmptyTypes, null)
                    ?? throw new MissingMethodException(t.Name, p.m_MethodName);
                try { m.Invoke(p.m_Target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            return Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Calls.Add(call);
        public void Invoke()
        {
            foreach (UnityAction a in RunPersistent(null, null)) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Calls.Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in RunPersistent(typeof(T0), arg0)) a(arg0);
        }
    }
}
