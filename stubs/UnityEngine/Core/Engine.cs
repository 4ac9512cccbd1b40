// Stand-in for the Unity player itself: the frame loop, scenes, input feeding and the hierarchy dump used by the start program and tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static partial class Engine
    {
        static string dataPath;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static readonly List<AsyncOperation> tracked = new List<AsyncOperation>();
        static UnitySynchronizationContext context = new UnitySynchronizationContext();

        public static string DataPath
        {
            get => dataPath ??= FindDataPath();
            set { dataPath = value; Resources.Clear(); }
        }

        static string FindDataPath()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) return Path.Combine(d.FullName, "src", "Assets").Replace('\\', '/');
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
        }

        public static List<string> Errors { get; } = new List<string>();

        internal static event Action LateFrame;
        internal static event Action Resetting;

        internal static void Track(AsyncOperation op)
        {
            lock (tracked) tracked.Add(op);
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        internal static void RequestScene(string name)
        {
            if (scenes.ContainsKey(name)) pendingScene = name;
            else Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }

        public static void SetMouse(Vector2 position, bool leftDown)
        {
            Input.fedMouse = position;
            Input.fedButtons[0] = leftDown;
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.fedTouches = touches;
            Input.touchesFed = true;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) Input.fedKeys.Add(key); else Input.fedKeys.Remove(key);
        }

        public static void Step()
        {
            var outer = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            Input.BeginFrame();
            Time.frame++;
            for (int pass = 0; pass < 10 && pendingStart.Count > 0; pass++)
                foreach (var mb in pendingStart.ToArray())
                {
                    if (!Object.Alive(mb) || mb.m_Started || !mb.m_Enabled || !mb.gameObject.activeInHierarchy) continue;
                    mb.m_Started = true;
                    pendingStart.Remove(mb);
                    Message(mb, "Start");
                }
            Call("Update");
            WaitForIO();
            foreach (var co in coroutines.ToArray())
                if (Ready(co)) Advance(co);
            context.Exec();
            Call("LateUpdate");
            if (LateFrame != null)
                foreach (Action h in LateFrame.GetInvocationList())
                    try { h(); } catch (Exception e) { Debug.LogException(e); }
            inEndOfFrame = true;
            foreach (var co in coroutines.ToArray())
                if (!co.m_Done && co.m_Wait is WaitForEndOfFrame && co.m_EndFrame <= Time.frame) Advance(co);
            inEndOfFrame = false;
            while (toDestroy.Count > 0)
            {
                var o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingScene != null) LoadPendingScene();
            SynchronizationContext.SetSynchronizationContext(outer);
        }

        static void Call(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.m_Started && mb.m_OnEnabled && Object.Alive(mb)) Message(mb, message);
        }

        static void WaitForIO()
        {
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < Time.deltaTime)
            {
                lock (tracked)
                {
                    tracked.RemoveAll(op => op.isDone);
                    if (tracked.Count == 0 && !context.Busy) return;
                }
                Thread.Sleep(1);
            }
        }

        static void LoadPendingScene()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var r in Roots.ToArray())
                if (!r.gameObject.m_DontDestroy) DestroyNow(r.gameObject);
            try { scenes[name](); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        public static void Reset()
        {
            foreach (var r in Roots.ToArray()) DestroyNow(r.gameObject);
            Roots.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            lock (tracked) tracked.Clear();
            context = new UnitySynchronizationContext();
            scenes.Clear();
            pendingScene = null;
            Time.frame = 0;
            Input.Reset();
            Screen.w = 1920;
            Screen.h = 1080;
            Cursor.visible = true;
            Random.Reset();
            Resources.Clear();
            Resetting?.Invoke();
            Errors.Clear();
        }

        public static string Dump()
        {
            var sb = new StringBuilder();
            foreach (var r in Roots.ToArray()) Dump(r, 0, sb);
            return sb.ToString();
        }

        static void Dump(Transform t, int depth, StringBuilder sb)
        {
            var go = t.gameObject;
            if (!go.m_ActiveSelf) return;
            sb.Append(' ', depth * 2).Append(go.m_Name);
            foreach (var c in go.m_Components)
            {
                var info = c.DumpInfo();
                if (info != null) sb.Append(" | ").Append(info.Replace("\n", "\\n"));
            }
            sb.AppendLine();
            foreach (var c in t.m_Children) Dump(c, depth + 1, sb);
        }
    }
}
