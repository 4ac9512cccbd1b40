// Stand-in for the Unity player's object lifecycle: messages, activation, destruction, coroutines and cloning (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<Transform> Roots = new List<Transform>();
        internal static bool BuildingAsset;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool inEndOfFrame;

        internal static IEnumerable<GameObject> SceneObjects
        {
            get
            {
                var l = new List<GameObject>();
                foreach (var r in Roots.ToArray()) Subtree(r, l, false);
                return l;
            }
        }

        static void Subtree(Transform t, List<GameObject> l, bool activeOnly)
        {
            l.Add(t.gameObject);
            foreach (var c in t.m_Children)
                if (!activeOnly || c.gameObject.m_ActiveSelf) Subtree(c, l, activeOnly);
        }

        internal static void AddRoot(GameObject go) => Roots.Add(go.transform);

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static object Invoke(object target, MethodInfo m)
        {
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        static void Message(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            var r = Invoke(mb, m);
            if (name == "Start" && r is IEnumerator e && Object.Alive(mb)) StartCoroutine(mb, e);
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                behaviours.Add(mb);
                Message(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnabled && Object.Alive(mb) && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnabled = true;
                if (!mb.m_Started) pendingStart.Add(mb);
                Message(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnabled) return;
            mb.m_OnEnabled = false;
            Message(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.gameObject.m_IsAsset || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Awaken(mb); else Disable(mb);
        }

        static List<MonoBehaviour> Scripts(GameObject go)
        {
            var l = new List<GameObject>();
            Subtree(go.transform, l, true);
            var r = new List<MonoBehaviour>();
            foreach (var g in l)
                foreach (var c in g.m_Components)
                    if (c is MonoBehaviour mb) r.Add(mb);
            return r;
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.m_IsAsset) return;
            foreach (var mb in Scripts(go))
            {
                if (!Object.Alive(mb)) continue;
                if (active) { if (mb.gameObject.activeInHierarchy) Awaken(mb); }
                else
                {
                    StopCoroutines(mb, co => true);
                    Disable(mb);
                }
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (Object.Alive(obj) && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (var mb in Scripts(go)) Kill(mb);
                var all = new List<GameObject>();
                Subtree(go.transform, all, false);
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components) { Kill(c as MonoBehaviour); c.m_Destroyed = true; }
                    g.m_Destroyed = true;
                }
                go.transform.Siblings.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                Kill(c as MonoBehaviour);
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void Kill(MonoBehaviour mb)
        {
            if (mb == null) return;
            StopCoroutines(mb, co => true);
            Disable(mb);
            if (mb.m_Awoken && behaviours.Remove(mb)) Message(mb, "OnDestroy");
            pendingStart.Remove(mb);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = mb, m_Routine = routine };
            co.m_Stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> match)
        {
            foreach (var co in coroutines.ToArray())
                if (co.m_Owner == mb && match(co)) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            coroutines.Remove(co);
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                var e = co.m_Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count > 0) continue;
                    Finish(co);
                    foreach (var waiter in coroutines.ToArray())
                        if (waiter.m_Wait == co && Time.frame > waiter.m_Frame) Advance(waiter);
                    return;
                }
                var y = e.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_Frame = Time.frame;
                co.m_EndFrame = inEndOfFrame ? Time.frame + 1 : Time.frame;
                // Realtime waits are timed on Time.time, the same clock as WaitForSeconds, unlike
                // Unity, which times WaitForSecondsRealtime on unscaled real time.
                co.m_Until = Time.time + (y is WaitForSeconds w ? w.m_Seconds : y is WaitForSecondsRealtime r ? r.m_Seconds : 0);
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.m_Done || Time.frame <= co.m_Frame) return false;
            switch (co.m_Wait)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _:
                case WaitForSecondsRealtime _: return Time.time + 1e-4f >= co.m_Until;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.m_Done;
                case WaitUntil u:
                    try { return u.m_Predicate(); }
                    catch (Exception ex) { Debug.LogException(ex); Finish(co); return false; }
                default: return true;
            }
        }

        internal static Object Clone(Object original, Transform parent, (Vector3 pos, Quaternion rot)? pose)
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Objects outside a GameObject get a shallow member copy, so reference fields such
                // as lists stay shared with the original, while Unity clones through serialization
                // and gives the copy its own serialized data.
                var copy = original.ShallowCopy();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            bool asset = BuildingAsset;
            BuildingAsset = false;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(srcGo.transform, map);
            BuildingAsset = asset;
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, kv.Value, map);
                    if (c is Behaviour b) ((Behaviour)kv.Value).m_Enabled = b.m_Enabled;
                }
            var rt = root.transform;
            root.m_Name = srcGo.m_Name + "(Clone)";
            if (pose != null) { rt.position = pose.Value.pos; rt.rotation = pose.Value.rot; }
            if (parent != null) Link(rt, parent);
            else if (pose == null) { rt.localPosition = srcGo.transform.position; rt.localRotation = srcGo.transform.rotation; }
            if (root.activeInHierarchy) ActivationChanged(root, true);
            return map[original];
        }

        static GameObject CopyTree(Transform src, Dictionary<Object, Object> map)
        {
            var sg = src.gameObject;
            var go = new GameObject(sg.m_Name) { m_ActiveSelf = sg.m_ActiveSelf, layer = sg.layer, isStatic = sg.isStatic };
            var t = src.GetType() == typeof(Transform) ? go.transform : go.transform.ReplaceWith(src.GetType());
            map[sg] = go;
            map[src] = t;
            CopyFields(src, t, map);
            t.localPosition = src.localPosition;
            t.localRotation = src.localRotation;
            t.localScale = src.localScale;
            foreach (var c in sg.m_Components)
                if (!(c is Transform))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(n);
                    map[c] = n;
                }
            foreach (var ch in src.m_Children) Link(CopyTree(ch, map).transform, t);
            return go;
        }

        static void Link(Transform child, Transform parent)
        {
            child.Siblings.Remove(child);
            child.m_Parent = parent;
            parent.m_Children.Add(child);
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static readonly object Skip = new object();
        static readonly Assembly Core = typeof(Object).Assembly;

        static List<FieldInfo> CopiedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var l)) return l;
            l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Transform)
                 && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool standIn = t.Assembly == Core;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!standIn && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    l.Add(f);
                }
            }
            return fieldCache[type] = l;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Element types are checked recursively, so arrays or lists of arrays or lists count
            // as serializable and are copied here, although Unity does not serialize nested
            // containers and leaves such fields at the clone's initial value.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.Assembly == Core || t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in CopiedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // Null stays null in the clone here, while Unity's serializer gives by-value fields
            // such as strings, arrays, lists and plain serializable classes an empty or new
            // default value instead.
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (depth > 10 || v is Delegate) return Skip;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth + 1); if (e != Skip) r.SetValue(e, i); }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) { var e = CopyValue(x, map, depth + 1); if (e != Skip) r.Add(e); }
                return r;
            }
            if (t.Assembly != Core && !Serializable(t)) return t.IsValueType ? v : Skip;
            object copy = t.IsValueType ? RuntimeHelpers.GetObjectValue(v) : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
