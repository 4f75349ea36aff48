// Stand-in for Unity's engine (UnityEngine): the player loop, messages, coroutines, destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the simulated player loop from outside. Boot builds a registered scene and, the first
    /// time only, runs the startup hooks and sends focus. Each RunFrame call advances time, starts
    /// new behaviours, steps 2D physics and sends Update. It then runs frame hooks and the
    /// NextFrame actions queued on earlier frames, resumes coroutines and sends LateUpdate, and
    /// last applies queued destroys and scene loads. Shared lists of objects and behaviours hold
    /// the live scene. Refresh keeps each behaviour's Awake, OnEnable and OnDisable state in step
    /// with its object, deferred while the building counter is above zero.
    /// </summary>
    public static class Engine
    {
        public static string DataFolder;
        public static string ActiveScene { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static event Action OnFrame;
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed).ToArray();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(string name, bool additive)> pendingLoads = new List<(string, bool)>();
        static readonly List<(int frame, Action action)> nextFrame = new List<(int, Action)>();
        internal static int building;
        static bool booted;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void Boot(string firstScene)
        {
            ActiveScene = firstScene;
            Build(firstScene);
            if (booted) return;
            booted = true;
            RunInitializers();
            SetFocus(true);   // the app starts with focus, as on a device
        }

        public static void NextFrame(Action a) => nextFrame.Add((Time.frameCount, a));

        public static void RunFrame()
        {
            Time.Advance();
            foreach (var mb in behaviours.ToArray())
                if (mb.onState && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
            Physics2D.Step(Time.deltaTime);
            foreach (var mb in behaviours.ToArray()) if (mb.onState && mb.started && !mb.destroyed) Send(mb, "Update");
            if (OnFrame != null) foreach (Action h in OnFrame.GetInvocationList()) Guard(h);
            var due = nextFrame.Where(n => n.frame < Time.frameCount).ToArray();
            nextFrame.RemoveAll(n => n.frame < Time.frameCount);
            foreach (var n in due) Guard(n.action);
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (Object.Dead(co.owner) || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (Time.frameCount >= co.resumeFrame && Time.timeAsDouble >= co.resumeTime && (co.waitFor == null || co.waitFor())) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var mb in behaviours.ToArray()) if (mb.onState && mb.started && !mb.destroyed) Send(mb, "LateUpdate");
            FlushDestroys();
            var loads = pendingLoads.ToArray();   // loads asked for while these build wait for the next frame
            pendingLoads.Clear();
            foreach (var (name, additive) in loads)
            {
                if (!additive)
                {
                    foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
                    Compact();
                    ActiveScene = name;
                }
                Build(name);
            }
        }

        // Sends OnApplicationQuit to every live MonoBehaviour, then saves PlayerPrefs.
        public static void Quit()
        {
            foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.awoken) Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // Sends OnApplicationFocus(focused) to every awoken MonoBehaviour (the app gaining or losing focus); Boot sends true.
        public static void SetFocus(bool focused)
        {
            foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.awoken) Send(mb, "OnApplicationFocus", focused);
        }

        public static void SetTouch(Vector2 screenPosition, TouchPhase phase) => Input.touch = new Touch { position = screenPosition, phase = phase };
        public static void ClearTouch() => Input.touch = null;
        public static void SetKey(KeyCode key, bool held) { if (held) Input.keys.Add(key); else Input.keys.Remove(key); }

        // ---- scenes ----
        internal static void LoadScene(string name, bool additive)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been registered");
            if (!additive) pendingLoads.RemoveAll(p => !p.additive);   // an additive load asked for first still comes in (its kept objects survive)
            pendingLoads.Add((name, additive));
        }

        static void Build(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException($"Scene '{name}' is not registered");
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0) foreach (var go in objects.ToArray()) foreach (var c in go.comps.ToArray()) Refresh(c);
        }

        static void RunInitializers()
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies().ToList();
            var entry = Assembly.GetEntryAssembly();
            if (entry != null)
                foreach (var an in entry.GetReferencedAssemblies())
                    if (!asms.Any(a => a.FullName == an.FullName)) try { asms.Add(Assembly.Load(an)); } catch { }
            var methods = new List<MethodInfo>();
            foreach (var asm in asms.Distinct())
            {
                if (asm.IsDynamic) continue;
                var n = asm.GetName().Name;
                if (n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n == "netstandard" || n == "mscorlib") continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                            methods.Add(m);
            }
            // Every RuntimeInitializeOnLoadMethod runs here after the first scene is built,
            // whatever load type its attribute names, in type-name then method-name order; Unity
            // runs each at the stage its load type picks, such as before the scene for
            // BeforeSceneLoad.
            foreach (var m in methods.OrderBy(m => m.DeclaringType.FullName).ThenBy(m => m.Name))
                try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Method(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && !x.ContainsGenericParameters).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methodCache[(type, name)] = m;
        }

        // Calls a message method if the object has one; an exception is logged, not thrown.
        internal static object Send(MonoBehaviour mb, string name, params object[] args)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            var call = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) call[i] = i < args.Length ? args[i] : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
            try { return m.Invoke(mb, call); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object (deferred while a scene builds).
        internal static void Refresh(Component c)
        {
            if (building > 0 || !(c is MonoBehaviour b) || b.destroyed || b.gameObject == null) return;
            bool act = b.gameObject.activeInHierarchy;
            if (!b.awoken)
            {
                if (!act) return;
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed) return;
                act = b.gameObject.activeInHierarchy;
            }
            bool want = act && b.enabled;
            if (want == b.onState) return;
            b.onState = want;
            Send(b, want ? "OnEnable" : "OnDisable");
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            if (routine == null) { co.done = true; return co; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines) if (!co.done && which(co)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            co.waitFor = null;
            co.resumeTime = 0;
            co.resumeFrame = Time.frameCount + 1;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: co.resumeTime = Time.timeAsDouble + w.seconds; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    case Coroutine c: if (c.done) continue; co.waitFor = () => c.done; return;
                    case AsyncOperation op: co.waitFor = () => op.isDone; return;
                    case WWW www: co.waitFor = () => www.isDone; return;
                    // Any other yielded value waits one frame here, so a WaitForEndOfFrame resumes
                    // on the next frame rather than at the end of the current one as in Unity.
                    default: return;   // null and anything else: the next frame
                }
            }
        }

        // ---- destroys ----
        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            Compact();
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
                foreach (var c in go.comps.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                go.transform.m_Parent?.children.Remove(go.transform);
                go.transform.m_Parent = null;
                go.transform.destroyed = true;
                go.destroyed = true;
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c) DestroyComponent(c);
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(co => co.owner == mb);
                if (mb.onState) { mb.onState = false; Send(mb, "OnDisable"); }
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.comps.Remove(c);
        }
    }
}
