// Stand-in for Unity's engine core: object registry, lifecycle messages, Instantiate/Destroy, coroutines,
// scene loading and the frame loop that the headless Player drives. Internal to the stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>
        /// Every frame here lasts exactly 0.02 s of unscaled time and 0.02 times Time.timeScale of
        /// game time, whatever the wall clock does, while in Unity a frame's length follows the
        /// real time that elapsed.
        /// </summary>
        internal const double FrameSeconds = 0.02;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<ScriptableObject> pendingAssets = new List<ScriptableObject>();
        private static readonly List<Component> startQueue = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Run after each fixed step (2D triggers), and once per frame after LateUpdate (UI scheduler, unscaled ms).</summary>
        internal static readonly List<Action> fixedStepHooks = new List<Action>();
        internal static readonly List<Action<double>> lateFrameHooks = new List<Action<double>>();

        internal static bool holding;
        internal static long frameCount;
        internal static double time, unscaledTime, fixedTime;
        internal static bool inFixedUpdate;
        internal static readonly List<Exception> exceptions = new List<Exception>();

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<GameObject> SceneObjects() =>
            objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isPrefab).ToList();

        // ---- messages -------------------------------------------------------------------------

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == message && !m.IsAbstract);
                if (found != null) break;
            }
            messageCache[(type, message)] = found;
            return found;
        }

        internal static bool HasMessage(object target, string message) => FindMessage(target.GetType(), message) != null;

        internal static object Send(object target, string message, params object[] args)
        {
            var method = FindMessage(target.GetType(), message);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void LogException(Exception e)
        {
            exceptions.Add(e);
            Debug.Write($"{e.GetType().Name}: {e.Message}\n{e.StackTrace}");
        }

        // ---- components and activity -----------------------------------------------------------

        internal static Component AddComponent(GameObject go, Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = go;
            CreateSerializedDefaults(component);
            go.components.Add(component);
            if (!holding && go.activeInHierarchy) Activate(go);
            return component;
        }

        internal static void AssetCreated(ScriptableObject asset)
        {
            CreateSerializedDefaults(asset);
            if (holding) pendingAssets.Add(asset);
            else AwakeAsset(asset);
        }

        private static void AwakeAsset(ScriptableObject asset)
        {
            Send(asset, "Awake");
            Send(asset, "OnEnable");
        }

        /// <summary>Awake and OnEnable for every component of the active objects in this hierarchy; Start is queued.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (var go in Hierarchy(root)) ActivateOne(go);
        }

        private static void ActivateOne(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (!go.activeInHierarchy) break;
                if (c.destroyed) continue;
                if (!c.awoken)
                {
                    c.awoken = true;
                    Send(c, "Awake");
                }
                if (c.IsEnabledFlag && !c.enableCalled && go.activeInHierarchy) Enable(c);
            }
        }

        private static void Enable(Component c)
        {
            c.enableCalled = true;
            Send(c, "OnEnable");
            if (!c.started && !startQueue.Contains(c)) startQueue.Add(c);
        }

        private static void Disable(Component c)
        {
            c.enableCalled = false;
            Send(c, "OnDisable");
        }

        internal static void HierarchyActivityChanged(GameObject go, bool wasActive)
        {
            if (holding || wasActive == go.activeInHierarchy) return;
            if (go.activeInHierarchy)
            {
                Activate(go);
                return;
            }
            foreach (var g in Hierarchy(go))
            {
                foreach (var c in g.components.ToList())
                {
                    if (c.enableCalled) Disable(c);
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (holding || !b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (b.m_Enabled && !b.enableCalled) Enable(b);
            else if (!b.m_Enabled && b.enableCalled) Disable(b);
        }

        internal static List<GameObject> Hierarchy(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                list.AddRange(list[i].transform.children.Select(t => t.gameObject));
            return list;
        }

        // ---- destroy ---------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.destroyQueued) return;
            if (delay <= 0) obj.destroyQueued = true;
            destroyQueue.Add((obj, time + Math.Max(0, delay)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var all = Hierarchy(go);
                    foreach (var c in all.SelectMany(g => g.components).ToList())
                        if (c.enableCalled) Disable(c);
                    foreach (var c in all.SelectMany(g => g.components).ToList())
                    {
                        if (c is MonoBehaviour mb) StopCoroutines(mb);
                        if (c.awoken) Send(c, "OnDestroy");
                        c.destroyed = true;
                    }
                    go.transform.m_Parent?.children.Remove(go.transform);
                    foreach (var g in all)
                    {
                        g.destroyed = true;
                        objects.Remove(g);
                    }
                    startQueue.RemoveAll(c => c.destroyed);
                    break;
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component c:
                    if (c.enableCalled) Disable(c);
                    if (c is MonoBehaviour m) StopCoroutines(m);
                    if (c.awoken) Send(c, "OnDestroy");
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    startQueue.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.at <= time + 1e-9).ToList();
            foreach (var d in due)
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
        }

        // ---- instantiate -----------------------------------------------------------------------

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var map = new Dictionary<object, object>();
            GameObject source = original is Component comp ? comp.gameObject : original as GameObject;
            // Only GameObjects and Components can be cloned in this stub, and any other object
            // throws NotSupportedException, whereas Unity's Instantiate also copies other objects
            // such as ScriptableObject assets.
            if (source == null) throw new NotSupportedException("Instantiate: only GameObjects and Components are cloned here.");
            var clone = CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) CopySerialized(from, pair.Value, map);
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (!holding && clone.activeInHierarchy) Activate(clone);
            return (T)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            clone.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children.ToList())
            {
                var childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.m_Parent = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        // ---- serialization rules ---------------------------------------------------------------

        private static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (serializedFields.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (IsSerializable(f.FieldType)) list.Add(f);
                }
            }
            return serializedFields[type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
            return t.IsSerializable && !(t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System"));
        }

        /// <summary>Creates what Unity's deserializer would: UnityEvents, lists, arrays, strings and [Serializable] classes left null.</summary>
        internal static void CreateSerializedDefaults(object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(target) != null) continue;
                object value;
                if (f.FieldType == typeof(string)) value = "";
                else if (f.FieldType.IsArray) value = Array.CreateInstance(f.FieldType.GetElementType(), 0);
                else value = Activator.CreateInstance(f.FieldType, true);
                f.SetValue(target, value);
            }
        }

        private static void CopySerialized(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case UnityEventBase e: return e.CloneRemapped(target => map.TryGetValue(target, out var m) ? m : target);
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return copy;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CloneValue(item, map));
                    return newList;
            }
            // A struct value is copied whole, without walking its fields, so a reference held
            // inside a struct to an object of the cloned hierarchy still points at the original,
            // while Unity's Instantiate remaps such references to the clone.
            if (value.GetType().IsValueType) return value;
            var clone = Activator.CreateInstance(value.GetType(), true);
            CopySerialized(value, clone, map);
            return clone;
        }

        // ---- coroutines ------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner).ToList()) StopCoroutine(co);
        }

        private static void Step(Coroutine co)
        {
            co.lastStepFrame = frameCount;
            co.endOfFrame = false;
            co.waitFor = null;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) StopCoroutine(co);
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        co.resumeAt = time + wait.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.endOfFrame = true;
                        return;
                    case Coroutine other:
                        co.waitFor = other;
                        return;
                    // Anything yielded besides the cases above, null included, waits one frame and
                    // resumes after the next Update, so a yield instruction with its own timing in
                    // Unity, such as WaitForFixedUpdate, gets none here.
                    default:
                        co.resumeAt = time;
                        return;
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && co.lastStepFrame == frameCount) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                if (co.resumeAt > time + 1e-9) continue;
                Step(co);
            }
        }

        // ---- frame loop ------------------------------------------------------------------------

        private static IEnumerable<Component> Running()
        {
            return SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.ToList())
                .Where(c => c.started && c.enableCalled && !c.destroyed).ToList();
        }

        private static void Broadcast(string message)
        {
            foreach (var c in Running())
                if (!c.destroyed && c.enableCalled && HasMessage(c, message)) Send(c, message);
        }

        internal static void ProcessStarts()
        {
            while (startQueue.Count > 0)
            {
                var c = startQueue[0];
                startQueue.RemoveAt(0);
                if (c.started || c.destroyed || !c.enableCalled || !c.gameObject.activeInHierarchy) continue;
                c.started = true;
                if (Send(c, "Start") is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
        }

        /// <summary>One frame of 0.02 s of unscaled time: Start, FixedUpdate steps, Update, coroutines, LateUpdate, UI, end of frame.</summary>
        internal static void Frame()
        {
            frameCount++;
            unscaledTime += FrameSeconds;
            time += FrameSeconds * Time.timeScale;
            ProcessStarts();
            while (fixedTime + FrameSeconds <= time + 1e-9)
            {
                fixedTime += FrameSeconds;
                inFixedUpdate = true;
                Broadcast("FixedUpdate");
                inFixedUpdate = false;
                foreach (var hook in fixedStepHooks.ToList()) hook();
                ProcessStarts();
            }
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");
            foreach (var hook in lateFrameHooks.ToList()) hook(unscaledTime * 1000);
            RunCoroutines(true);
            ProcessDestroys();
        }

        /// <summary>Unloads every scene object, then runs the builder with lifecycle held and wakes what it built.</summary>
        internal static void LoadScene(Action builder)
        {
            foreach (var go in SceneObjects().Where(g => g.transform.parent == null)) DestroyNow(go);
            // Every registered GameObject is destroyed here, prefab sources included, whereas a
            // single-mode scene load in Unity keeps objects marked DontDestroyOnLoad and leaves
            // prefab assets alone.
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear();
            startQueue.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            holding = true;
            try
            {
                // The builder runs inside this call, so the new scene is built and woken when
                // LoadScene returns, while Unity completes a scene load on the following frame.
                builder();
            }
            finally
            {
                holding = false;
            }
            foreach (var asset in pendingAssets.ToList()) AwakeAsset(asset);
            pendingAssets.Clear();
            foreach (var go in SceneObjects()) ActivateOne(go);
        }
    }
}
