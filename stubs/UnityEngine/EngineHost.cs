// Stand-in for the Unity engine's player loop: the scene's objects, the component life cycle
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), messages, coroutines, Instantiate's
// copy and delayed destruction. Not Unity's API: the host (a test or the example) builds a scene,
// then calls Step to run one frame and Clear to empty the scene between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static readonly Dictionary<string, MethodInfo[]> s_methods = new Dictionary<string, MethodInfo[]>();
        static bool s_inFrame;

        internal static int Frame { get; private set; }
        internal static List<GameObject> Objects { get { return s_objects; } }

        // ------------------------------------------------------------------ host calls

        /// <summary>Runs one frame: triggers, Start, Update, audio, coroutines, end of frame, destruction.</summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            s_inFrame = true;
            try
            {
                ++Frame;
                Time.Advance(deltaTime);
                Input.BeginFrame();
                Physics.CheckTriggers();

                foreach (var b in LiveBehaviours())
                {
                    if (!b.m_started && IsLive(b))
                    {
                        b.m_started = true;
                        Guarded(() => CallMessage(b, "Start"));
                    }
                }
                foreach (var b in LiveBehaviours())
                {
                    if (b.m_started && IsLive(b))
                    {
                        Guarded(() => CallMessage(b, "Update"));
                    }
                }
                AudioSource.AdvanceAll(deltaTime);

                foreach (var co in s_coroutines.ToArray())
                {
                    if (co.m_LastRunFrame < Frame && !(co.m_Waiting is WaitForEndOfFrame) && IsDue(co))
                    {
                        Resume(co);
                    }
                }
                foreach (var co in s_coroutines.ToArray())
                {
                    if (co.m_Waiting is WaitForEndOfFrame)
                    {
                        Resume(co);
                    }
                }
                while (s_pendingDestroy.Count > 0)
                {
                    var obj = s_pendingDestroy[0];
                    s_pendingDestroy.RemoveAt(0);
                    DestroyNow(obj);
                }
            }
            finally
            {
                s_inFrame = false;
            }
        }

        /// <summary>Steps frames of deltaTime until that many seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            int frames = Mathf.CeilToInt(seconds / deltaTime - 1e-3f);
            for (int i = 0; i < frames; ++i)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Destroys every object (with their OnDisable and OnDestroy) and resets time, input, screen and application state.</summary>
        public static void Clear()
        {
            while (s_objects.Count > 0)
            {
                DestroyNow(s_objects[0].transform.root.gameObject);
            }
            s_coroutines.Clear();
            s_pendingDestroy.Clear();
            Frame = 0;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Screen.SetResolution(1024, 768, false);
            Application.Reset();
            RenderTexture.active = null;
        }

        /// <summary>The mouse as the host holds it for the next frames: position in pixels, button 0 held or not.</summary>
        public static void SetMouse(Vector3 position, bool held) { Input.SetMouse(position, held); }

        // ------------------------------------------------------------------ objects and life cycle

        internal static void Register(GameObject go) { s_objects.Add(go); }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.m_children.ToArray())
            {
                foreach (var go in Hierarchy(child.gameObject))
                {
                    yield return go;
                }
            }
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in s_objects.ToArray())
            {
                foreach (var c in go.m_components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b != null && IsLive(b))
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        static bool IsLive(Behaviour b) { return !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && go.GetComponent(t) == null)
                    {
                        AddComponent(go, t);
                    }
                }
            }
            var c = CreateComponent(go, type);
            if (go.activeInHierarchy)
            {
                Enable(c);
            }
            return c;
        }

        static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_components.Add(c);
            return c;
        }

        /// <summary>Awake (once) and OnEnable, as when the component's object becomes active.</summary>
        static void Enable(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                if (c is MonoBehaviour)
                {
                    Guarded(() => CallMessage(c, "Awake"));
                }
            }
            var b = c as Behaviour;
            if (!c.m_destroyed && (b == null || b.enabled) && c.gameObject.activeInHierarchy)
            {
                c.OnEngineEnable();
                if (c is MonoBehaviour)
                {
                    Guarded(() => CallMessage(c, "OnEnable"));
                }
            }
        }

        static void Disable(Component c)
        {
            var b = c as Behaviour;
            if (b == null || b.enabled)
            {
                c.OnEngineDisable();
                if (c is MonoBehaviour)
                {
                    Guarded(() => CallMessage(c, "OnDisable"));
                }
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_activeSelf == value)
            {
                return;
            }
            bool was = go.activeInHierarchy;
            go.m_activeSelf = value;
            ActiveStateChanged(go, was);
        }

        /// <summary>Runs OnEnable or OnDisable (and stops coroutines) on the hierarchy whose active state changed.</summary>
        internal static void ActiveStateChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now != wasActive)
            {
                Propagate(go, now);
            }
        }

        static void Propagate(GameObject go, bool now)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (now)
                {
                    Enable(c);
                }
                else
                {
                    Disable(c);
                    StopCoroutines(c as MonoBehaviour);
                }
            }
            foreach (var child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    Propagate(child.gameObject, now);
                }
            }
        }

        internal static void SetEnabled(Behaviour b, bool value, ref bool field)
        {
            if (field == value)
            {
                return;
            }
            bool live = b.m_gameObject != null && b.gameObject.activeInHierarchy && b.m_awoken;
            if (!value && live)
            {
                Disable(b);
            }
            field = value;
            if (value && live)
            {
                Enable(b);
            }
        }

        internal static void Destroy(Object obj)
        {
            if ((object)obj == null)
            {
                return;
            }
            // While a frame runs, destruction waits for the frame's end; outside Step it happens
            // at once, whereas Unity always defers Destroy until after the current update loop.
            if (s_inFrame)
            {
                s_pendingDestroy.Add(obj);
            }
            else
            {
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            if (go == null)
            {
                var c = obj as Component;
                if (c == null)
                {
                    obj.m_destroyed = true;
                    return;
                }
                if (c is Transform)
                {
                    // Destroying a Transform is silently ignored here; Unity refuses it too, but
                    // logs an error.
                    return;
                }
                if (c.gameObject.activeInHierarchy)
                {
                    Disable(c);
                }
                if (c.m_awoken && c is MonoBehaviour)
                {
                    Guarded(() => CallMessage(c, "OnDestroy"));
                }
                c.m_destroyed = true;
                c.gameObject.m_components.Remove(c);
                StopCoroutines(c as MonoBehaviour);
                return;
            }
            if (go.m_destroying)
            {
                return;
            }
            var all = new List<GameObject>(Hierarchy(go));
            var active = all.FindAll(o => o.activeInHierarchy);
            all.ForEach(o => o.m_destroying = true);
            foreach (var o in all)
            {
                foreach (var c in o.m_components.ToArray())
                {
                    if (active.Contains(o))
                    {
                        Disable(c);
                    }
                    if (c.m_awoken && c is MonoBehaviour)
                    {
                        Guarded(() => CallMessage(c, "OnDestroy"));
                    }
                }
            }
            go.transform.Detach();
            foreach (var o in all)
            {
                o.m_destroyed = true;
                foreach (var c in o.m_components)
                {
                    c.m_destroyed = true;
                    StopCoroutines(c as MonoBehaviour);
                }
                s_objects.Remove(o);
            }
        }

        // ------------------------------------------------------------------ messages

        static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "::" + name;
            MethodInfo[] found;
            if (!s_methods.TryGetValue(key, out found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                s_methods[key] = found;
            }
            return found;
        }

        /// <summary>Calls the named method on the component: with the value when a method takes it, else with none.</summary>
        internal static bool Invoke(Component c, string name, object value)
        {
            MethodInfo noArgs = null;
            foreach (var m in Methods(c.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    noArgs = noArgs ?? m;
                }
                else if (value != null ? ps[0].ParameterType.IsInstanceOfType(value) : !ps[0].ParameterType.IsValueType)
                {
                    Call(m, c, new[] { value });
                    return true;
                }
            }
            if (noArgs != null)
            {
                Call(noArgs, c, null);
                return true;
            }
            return false;
        }

        static void CallMessage(Component c, string name) { Invoke(c, name, null); }

        static void Call(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options, bool broadcast)
        {
            bool received = false;
            var targets = broadcast ? new List<GameObject>(Hierarchy(go)).FindAll(o => o.activeInHierarchy) : new List<GameObject> { go };
            foreach (var o in targets)
            {
                foreach (var c in o.m_components.ToArray())
                {
                    if (c is MonoBehaviour && !c.m_destroyed)
                    {
                        received |= Invoke(c, name, value);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", name));
            }
        }

        /// <summary>Runs a callback of the engine's loop: an exception is logged, as Unity does, and the loop goes on.</summary>
        internal static void Guarded(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ------------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy || owner.m_destroyed)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", owner.name));
                return null;
            }
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            if ((object)owner == null)
            {
                return;
            }
            foreach (var co in s_coroutines.FindAll(c => ReferenceEquals(c.m_Owner, owner)))
            {
                Finish(co);
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_coroutines.Remove(co);
        }

        static bool IsDue(Coroutine co)
        {
            var wait = co.m_Waiting as WaitForSeconds;
            if (wait != null)
            {
                return Time.s_time + 1e-4 >= co.m_WakeTime;
            }
            var other = co.m_Waiting as Coroutine;
            // Any other yielded value, such as an AsyncOperation or WaitForFixedUpdate, counts as
            // due on the next frame, where Unity would wait for the operation to finish or for the
            // fixed step.
            return other == null || other.m_Done;
        }

        static void Resume(Coroutine co)
        {
            if (co.m_Done)
            {
                return;
            }
            if (co.m_Owner.m_destroyed || !co.m_Owner.gameObject.activeInHierarchy)
            {
                Finish(co);
                return;
            }
            Advance(co);
        }

        /// <summary>Runs the coroutine to its next yield.</summary>
        static void Advance(Coroutine co)
        {
            co.m_LastRunFrame = Frame;
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(co);
                    Debug.LogException(e);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                var value = top.Current;
                var nested = value as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                var other = value as Coroutine;
                if (other != null && other.m_Done)
                {
                    continue;
                }
                co.m_Waiting = value;
                var wait = value as WaitForSeconds;
                if (wait != null)
                {
                    co.m_WakeTime = Time.s_time + wait.m_Seconds;
                }
                return;
            }
        }

        // ------------------------------------------------------------------ Instantiate

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            var srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneObject(srcRoot, null, map);
            root.name = srcRoot.name + "(Clone)";
            root.transform.position = position ?? srcRoot.transform.position;
            root.transform.rotation = rotation ?? srcRoot.transform.rotation;

            foreach (var pair in map)
            {
                var src = pair.Key as Component;
                if (src != null && !(src is Transform))
                {
                    CopyFields(src, pair.Value, src.GetType(), map);
                }
            }
            foreach (var pair in map)
            {
                var src = pair.Key as GameObject;
                if (src != null && src != srcRoot)
                {
                    ((GameObject)pair.Value).m_activeSelf = src.m_activeSelf;
                }
            }
            root.SetActive(srcRoot.activeSelf);
            return map[original];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            dst.m_activeSelf = false;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.parent = parent;
            dst.transform.CopyLocal(src.transform);
            foreach (var c in src.m_components)
            {
                if (!(c is Transform))
                {
                    map[c] = CreateComponent(dst, c.GetType());
                }
            }
            foreach (var child in src.transform.m_children)
            {
                CloneObject(child.gameObject, dst.transform, map);
            }
            return dst;
        }

        /// <summary>Copies the fields Unity's serializer copies: public or [SerializeField], not [NonSerialized].</summary>
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                    }
                }
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            // Nested containers such as List<List<int>> and jagged arrays pass this test and get
            // copied, unlike in Unity's serializer, which skips multilevel collection types.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            if (t.Assembly == typeof(Object).Assembly)
            {
                return t.IsValueType;
            }
            return t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            var obj = value as Object;
            if ((object)obj != null)
            {
                Object copy;
                return map.TryGetValue(obj, out copy) ? copy : obj;
            }
            var array = value as Array;
            if (array != null)
            {
                var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; ++i)
                {
                    result.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return result;
            }
            var list = value as IList;
            if (list != null)
            {
                var result = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    result.Add(CopyValue(item, map));
                }
                return result;
            }
            var instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, value.GetType(), map);
            return instance;
        }
    }
}
