// Stand-in for the Unity engine: the engine's own loop (messages, coroutines, physics, destroys and
// scene loads) and the host calls that the example and the tests play, from shared/ENGINE.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        /// <summary>The members one class declares, public or private; base classes are walked one by one.</summary>
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building, buildingPrefab;
        internal static int cloning, frame, activeScene = -1, pendingScene = -1;
        internal static double time, realTime;

        // ----- Host calls -----

        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        public static void RegisterPrefab(string path, GameObject prefab) => prefabs[path] = prefab;

        /// <summary>Objects made inside build belong to no scene: no messages, no Find, kept by loads.</summary>
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            buildingPrefab = true;
            try { return build(); }
            finally { buildingPrefab = false; }
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) Input.held.Add(key);
            else Input.held.Remove(key);
        }

        public static void SetMousePosition(Vector3 screenPoint) => Input.mousePosition = screenPoint;
        public static void SetScrollWheel(float delta) => Input.scroll = delta;

        /// <summary>Sets a [SerializeField] or public field by name, as a scene file would.</summary>
        public static T Set<T>(this T component, string field, object value) where T : Component
        {
            FieldOf(component.GetType(), field).SetValue(component, value);
            return component;
        }

        /// <summary>Drops every object, scene, prefab, timer and input, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) DestroyNow(go);
            foreach (var list in new IList[] { objects, behaviours, coroutines, invokes, destroys, scenes }) list.Clear();
            prefabs.Clear();
            Physics2D.touching.Clear();
            Input.held.Clear();
            Input.before.Clear();
            SceneManager.ClearSceneLoaded();
            activeScene = pendingScene = -1;
            time = realTime = 0;
            Time.timeScale = 1;
        }

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Frame(float seconds)
        {
            frame++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            time += Time.deltaTime;
            realTime += seconds;

            foreach (var mb in behaviours.ToArray())
            {
                if (Live(mb) && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            // Physics steps once a frame by the scaled frame length, and no FixedUpdate message is
            // sent. Unity instead steps physics and sends FixedUpdate on a fixed timestep, zero or
            // more times a frame.
            Physics2D.Step(Time.deltaTime);
            ForEachStarted("Update");
            foreach (var co in coroutines.ToArray()) if (!co.done && Ready(co)) Advance(co);
            coroutines.RemoveAll(co => co.done);
            foreach (var call in invokes.Where(i => time >= i.at - 1e-6).ToArray())
            {
                // A call cancelled by an earlier one of this frame is no longer listed and is skipped.
                if (invokes.Remove(call) && !call.owner.destroyed) Send(call.owner, call.method);
            }
            ForEachStarted("LateUpdate");

            Input.before.Clear();
            Input.before.UnionWith(Input.held);
            Input.scroll = 0;
            foreach (var d in destroys.Where(d => time >= d.at - 1e-6).ToArray())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingScene >= 0) LoadPendingScene();
        }

        // ----- Engine internals -----

        static void ForEachStarted(string message)
        {
            foreach (var mb in behaviours.ToArray()) if (Live(mb) && mb.started) Send(mb, message);
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        static FieldInfo FieldOf(Type type, string field)
        {
            for (; type != null; type = type.BaseType)
            {
                var f = type.GetField(field, Declared);
                if (f != null) return f;
            }
            throw new MissingFieldException(field);
        }

        /// <summary>Calls a message by name, public or private, and runs it as a coroutine when it returns one.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            var key = (mb.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = mb.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, Declared);
                messages[key] = method;
            }
            if (method == null) return;
            try
            {
                var result = method.Invoke(mb, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        /// <summary>As in Unity, an exception in a script is logged and the frame goes on.</summary>
        internal static void LogException(Exception e)
        {
            Console.WriteLine($"{e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");
        }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>()) if (!mb.destroyed) Send(mb, message, arg);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled && !mb.destroyed) Send(mb, "OnEnable");
        }

        static bool Ready(Coroutine co)
        {
            if (co.owner.destroyed)
            {
                co.done = true;
                return false;
            }
            if (co.until == 0) return frame > co.frame;
            return co.realtime ? realTime >= co.until - 1e-6 : time >= co.until - 1e-6;
        }

        internal static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                LogException(e);
                co.done = true;
                return;
            }
            co.frame = frame;
            co.until = 0;
            // Only WaitForSeconds and WaitForSecondsRealtime set a wait. Anything else yielded, a
            // nested coroutine included, resumes next frame, whereas Unity waits for a nested
            // coroutine to finish.
            if (co.routine.Current is WaitForSeconds w)
            {
                co.until = time + w.seconds;
                co.realtime = false;
            }
            else if (co.routine.Current is WaitForSecondsRealtime r)
            {
                co.until = realTime + r.seconds;
                co.realtime = true;
            }
        }

        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            cloning++;
            var root = CopyTree(original, map);
            cloning--;
            foreach (var copy in map.Values.OfType<MonoBehaviour>())
            {
                for (var type = copy.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var f in type.GetFields(Declared))
                        if (f.GetValue(copy) is Object target && map.TryGetValue(target, out var mapped)) f.SetValue(copy, mapped);
                }
            }
            root.name = original.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (!building) foreach (var c in root.GetComponentsInChildren<Component>()) Wake(c);
            return root;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            if (!source.activeSelf) go.SetActive(false);
            var t = (Transform)source.transform.CloneObject();
            t.gameObject = go;
            t.children = new List<Transform>();
            t.parentTransform = null;
            go.components[0] = t;
            map[source] = go;
            map[source.transform] = t;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)c.CloneObject();
                if (copy is MonoBehaviour mb) mb.awoken = mb.started = false;
                if (copy is LineRenderer line) line.positions = (Vector3[])line.positions.Clone();
                map[c] = go.Attach(copy);
            }
            foreach (Transform child in source.transform)
                CopyTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            if (obj is MonoBehaviour mb)
            {
                // Only OnDisable is sent here; Unity also sends OnDestroy to a destroyed
                // MonoBehaviour that has been awoken.
                if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                behaviours.Remove(mb);
                coroutines.RemoveAll(co => co.owner == (object)mb);
            }
            var component = (Component)obj;
            component.destroyed = true;
            if (!(component is Transform)) component.gameObject.components.Remove(component);
        }

        static void LoadPendingScene()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (var go in objects.Where(o => o.transform.parent is null && !o.kept).ToArray()) DestroyNow(go);
            Physics2D.touching.Clear();
            activeScene = index;
            int first = objects.Count;
            building = true;
            try { scenes[index].build(); }
            finally { building = false; }
            foreach (var go in objects.Skip(first).ToArray())
                foreach (var c in go.components.ToArray()) Wake(c);
            SceneManager.RaiseSceneLoaded(new Scene(index));
        }
    }
}
