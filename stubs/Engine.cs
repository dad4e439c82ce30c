// Stand-in for Unity's player loop and scene loading (UnityEngine.SceneManagement): it calls the scripts'
// messages as Unity does (Awake, OnEnable, Start, Update, OnDisable, coroutines), copies objects for
// Instantiate, destroys them, and builds scenes through the loader that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new();
        static readonly List<(Object obj, float at)> doomed = new();
        static readonly List<Routine> routines = new();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        static bool loading;
        static int frame;
        internal static string sceneName = "", nextScene;

        /// <summary>Builds the named scene: the host sets it.</summary>
        public static Action<string> BuildScene;
        public static bool QuitRequested;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float? wakeAt;
            public int madeIn;
        }

        /// <summary>Starts the host anew: no scene, time at zero, keys up, no tweens.</summary>
        public static void Reset()
        {
            Unload();
            Time.time = Time.unscaledTime = 0;
            Time.timeScale = 1;
            QuitRequested = false;
            InputSystem.Keyboard.Reset();
            DG.Tweening.DOTween.tweens.Clear();
        }

        /// <summary>One frame: unscaled time moves by dt and scaled time by dt * timeScale.</summary>
        public static void Frame(float dt)
        {
            if (nextScene != null) Load();
            frame++;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            var behaviours = All<Behaviour>().ToList();
            foreach (var b in behaviours.Where(b => b.live && !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.live && b.started)) Send(b, "Update");
            foreach (var r in routines.ToList())
            {
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (r.madeIn < frame && (r.wakeAt ?? 0) <= Time.time && !Advance(r)) routines.Remove(r);
            }
            DG.Tweening.DOTween.Step(Time.deltaTime);
            Physics2D.Step(Time.deltaTime);
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(d);
                DestroyNow(d.obj);
            }
        }

        static void Load()
        {
            Unload();
            sceneName = nextScene;
            nextScene = null;
            loading = true;
            BuildScene?.Invoke(sceneName);
            loading = false;
            foreach (var b in objects.SelectMany(o => o.components).OfType<Behaviour>().ToList()) Activate(b);
        }

        static void Unload()
        {
            foreach (var o in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(o);
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            Physics2D.Forget();
        }

        internal static IEnumerable<T> All<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        internal static void Created(GameObject go) => objects.Add(go);

        internal static T Added<T>(T component) where T : Component
        {
            if (!loading && component is Behaviour b) Activate(b);
            return component;
        }

        static void Activate(Behaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.live && b.gameObject.activeInHierarchy)
            {
                b.live = true;
                Send(b, "OnEnable");
            }
        }

        static void Deactivate(Behaviour b)
        {
            if (!b.live) return;
            b.live = false;
            Send(b, "OnDisable");
        }

        static List<Behaviour> Tree(GameObject go) =>
            go.components.OfType<Behaviour>().Concat(go.transform.children.SelectMany(c => Tree(c.gameObject))).ToList();

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (loading || go.activeInHierarchy == was) return;
            foreach (var b in Tree(go))
            {
                if (go.activeInHierarchy) Activate(b);
                else Deactivate(b);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loading || !b.awoken) return;
            if (b.enabled) Activate(b);
            else Deactivate(b);
        }

        /// <summary>Calls a script's message by name, private or inherited, as Unity does.</summary>
        internal static void Send(Component c, string message, object argument = null)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                messages[key] = method;
            }
            if (method == null || c.destroyed) return;
            try
            {
                method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { argument }, null);
            }
            catch (Exception e)
            {
                // Unity logs a script's exception and goes on with the frame.
                Console.WriteLine($"[error] {c.GetType().Name}.{message}: {e.GetType().Name}: {e.Message}");
            }
        }

        internal static void SendToObject(GameObject go, string message, object argument = null)
        {
            foreach (var c in go.components.ToList()) Send(c, message, argument);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            if (Advance(r)) routines.Add(r);
            return new Coroutine();
        }

        static bool Advance(Routine r)
        {
            if (!r.body.MoveNext()) return false;
            r.wakeAt = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : null;
            r.madeIn = frame;
            return true;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) doomed.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyNow(c);
                go.transform.SetParent(null);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b) Deactivate(b);
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// Instantiate: copies the object with its children and components. The copy keeps the fields that
        /// Unity saves (public or [SerializeField]); references into the original point at the copy's parts.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, map);
            copy.transform.SetParent(null);
            copy.transform.localPosition = original.transform.position;
            foreach (var (from, to) in map.Where(p => p.Key is Component && p.Key is not Transform))
                CopyFields(from, to, map);
            if (!loading)
                foreach (var b in Tree(copy)) Activate(b);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { layer = original.layer, active = original.active };
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.rotation = original.transform.rotation;
            go.transform.localScale = original.transform.localScale;
            foreach (var c in original.components.Where(c => c is not Transform))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in original.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map).transform;
                childCopy.SetParent(go.transform);
                childCopy.localPosition = child.localPosition;
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.GetValueOrDefault(o, o);
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(call =>
                        call.Target is Object target && map.TryGetValue(target, out var copy)
                            ? Delegate.CreateDelegate(call.GetType(), copy, call.Method) : call).ToArray());
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Copy(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute)) || type.Assembly == typeof(object).Assembly) return value;
            var clone = Activator.CreateInstance(type, true);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new() { name = Engine.sceneName };
        /// <summary>The old scene is unloaded and the new one built at the start of the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Console.WriteLine($"[scene] load {sceneName}");
            Engine.nextScene = sceneName;
        }
    }
}
