// Stand-in for the Unity engine's player loop: scene loading, the MonoBehaviour lifecycle found by
// name, coroutines, Invoke, deferred Destroy, Instantiate and the frame loop. Engine is
// stand-in-only: the host program drives it (BeginScene/EndScene, Frame, Quit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Register puts objects in s_objects, and each attached component joins the driven list for
    /// its kind, which the frame, physics and cameras walk. Lifecycle methods run by name through
    /// delegates compiled once per type and name, and thrown exceptions are logged. Start runs from
    /// a queue drained at the frame's start, after each fixed step and before Update; the per-frame
    /// calls skip scripts that have not started. Destroy only queues the object, and
    /// ProcessDestroys removes it at the frame's end. Instantiate copies the hierarchy, mapping
    /// each original to its copy, then copies serialized fields and points inner references at the
    /// copies.
    /// </summary>
    public static class Engine
    {
        internal static bool loading;
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_timedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly object s_nullYield = new object();
        static int s_order;

        /// <summary>Set by Application.Quit (and by Quit): the host ends when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }

        class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        // ---------------------------------------------------------------- scene

        /// <summary>Objects created from here to EndScene wait to wake until the whole scene is wired.</summary>
        public static void BeginScene() { loading = true; }

        /// <summary>Wakes the scene: Awake and OnEnable of every active object, then sceneLoaded.</summary>
        public static void EndScene()
        {
            loading = false;
            foreach (GameObject go in s_objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && go.IsLive)
                    Activate(go);
            SceneManagement.SceneManager.RaiseLoaded();
        }

        /// <summary>Marks a root object as a prefab asset: kept out of the scene, cloned by Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        /// <summary>Drops every object and all engine state (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_startQueue.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            s_timedDestroys.Clear();
            loading = false;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            Camera.s_cameras.Clear();
            Animator.s_animators.Clear();
            GUI.Reset();
            Screen.Reset();
            UnityEngine.EventSystems.EventSystem.current = null;
            UnityEngine.EventSystems.EventSystem.pointerOverUI = false;
            SceneManagement.SceneManager.Reset();
            RemoteSettings.Reset();
            Social.Reset();
            UnityEngine.Analytics.Analytics.events.Clear();
            Debug.errors.Clear();
            Application.Reset();
            PlayerPrefs.Reload();
        }

        internal static void Register(GameObject go)
        {
            go.order = s_order++;
            s_objects.Add(go);
        }

        internal static IEnumerable<GameObject> Objects() { return s_objects.ToArray(); }

        internal static IEnumerable<Component> LiveComponents()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.destroyed || !go.IsLive) continue;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed) yield return c;
            }
        }

        // ---------------------------------------------------------------- components and lifecycle

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            if (typeof(RectTransform).IsAssignableFrom(type)) return EnsureRectTransform(go);
            // Only the first type named by each RequireComponent is added here. Unity also adds
            // the second and third types the attribute can name.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 == typeof(RectTransform)) EnsureRectTransform(go);
                else if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            go.Attach(c);
            Attached(c);
            if (go.IsLive) AwakeAndEnable(c);
            return c;
        }

        static RectTransform EnsureRectTransform(GameObject go)
        {
            RectTransform rt = go.transform as RectTransform;
            if (rt != null) return rt;
            Transform old = go.transform;
            rt = new RectTransform();
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.children[old.m_parent.children.IndexOf(old)] = rt;
            foreach (Transform child in old.children) { child.m_parent = rt; rt.children.Add(child); }
            old.children.Clear();
            go.components[go.components.IndexOf(old)] = rt;
            rt.m_gameObject = go;
            go.m_transform = rt;
            old.destroyed = true;
            return rt;
        }

        static void Attached(Component c) { Track(c, true); }

        static void Detached(Component c) { Track(c, false); }

        /// <summary>The engine's lists of the components it drives.</summary>
        static void Track(Component c, bool add)
        {
            Track(s_behaviours, c as MonoBehaviour, add);
            Track(Physics2D.s_colliders, c as Collider2D, add);
            Track(Physics2D.s_bodies, c as Rigidbody2D, add);
            Track(Camera.s_cameras, c as Camera, add);
            Track(Animator.s_animators, c as Animator, add);
        }

        static void Track<T>(List<T> list, T item, bool add) where T : class
        {
            if (item == null) return;
            if (add) list.Add(item);
            else list.Remove(item);
        }

        static void AwakeAndEnable(Component c)
        {
            if (c.destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (!c.awoken)
            {
                c.awoken = true;
                c.OnAwakeInternal();
                if (mb != null) Call(mb, "Awake");
                if (c.destroyed || !c.gameObject.IsLive) return;
            }
            if (c.WantsEnabled && !c.enabledState) Enable(c);
        }

        static void Enable(Component c)
        {
            c.enabledState = true;
            c.OnEnableInternal();
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Call(mb, "OnEnable");
                if (!mb.started) s_startQueue.Add(mb);
            }
        }

        static void Disable(Component c)
        {
            c.enabledState = false;
            c.OnDisableInternal();
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) Call(mb, "OnDisable");
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.IsLive) return;
                AwakeAndEnable(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && child.gameObject.IsLive) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.enabledState) Disable(c);
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) StopCoroutines(mb, null, null);
            }
            foreach (Transform child in go.transform.children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            bool live = go.IsLive;
            if (!wasLive && live) Activate(go);
            else if (wasLive && !live) Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.destroyed || !b.gameObject.IsLive) return;
            if (b.enabled && !b.enabledState) Enable(b);
            else if (!b.enabled && b.enabledState) Disable(b);
        }

        static void RunStarts()
        {
            while (s_startQueue.Count > 0)
            {
                MonoBehaviour[] queue = s_startQueue.ToArray();
                s_startQueue.Clear();
                foreach (MonoBehaviour mb in queue)
                {
                    if (mb.destroyed || mb.started || !mb.enabledState || !mb.gameObject.IsLive) continue;
                    mb.started = true;
                    object result = Call(mb, "Start");
                    IEnumerator routine = result as IEnumerator;
                    if (routine != null) StartCoroutine(mb, routine, null);
                }
            }
        }

        // ---------------------------------------------------------------- messages by name

        static readonly Dictionary<KeyValuePair<Type, string>, Func<MonoBehaviour, object>> s_calls = new Dictionary<KeyValuePair<Type, string>, Func<MonoBehaviour, object>>();

        /// <summary>The most-derived instance method of that name, any visibility, with the given parameter count (-1: 0 or 1).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    int n = m.GetParameters().Length;
                    if (parameters < 0 ? n <= 1 : n == parameters) return m;
                }
            }
            return null;
        }

        static Func<MonoBehaviour, object> GetCall(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            Func<MonoBehaviour, object> call;
            if (s_calls.TryGetValue(key, out call)) return call;
            MethodInfo m = FindMethod(type, name, 0);
            if (m != null)
            {
                ParameterExpression p = Expression.Parameter(typeof(MonoBehaviour), "mb");
                Expression body = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
                body = m.ReturnType == typeof(void)
                    ? (Expression)Expression.Block(body, Expression.Constant(null, typeof(object)))
                    : Expression.Convert(body, typeof(object));
                call = Expression.Lambda<Func<MonoBehaviour, object>>(body, p).Compile();
            }
            s_calls[key] = call;
            return call;
        }

        static object Call(MonoBehaviour mb, string name)
        {
            Func<MonoBehaviour, object> call = GetCall(mb.GetType(), name);
            if (call == null) return null;
            try { return call(mb); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        /// <summary>Calls the named method on every script of the object, with the argument if the method takes one.</summary>
        public static void SendMessage(GameObject go, string method, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), method, -1);
                // If no script on the object has the method, nothing is logged here. Unity's
                // SendMessage logs an error by default.
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    object a = arg;
                    // A mismatched argument is converted with Convert.ChangeType, so an int
                    // reaches a float parameter. Unity passes the argument unconverted.
                    if (a != null && !ps[0].ParameterType.IsInstanceOfType(a))
                        a = Convert.ChangeType(a, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
                    args = new object[] { a };
                }
                try { m.Invoke(mb, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        static void CallAll(string name)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.started || !mb.enabledState || mb.destroyed) continue;
                Func<MonoBehaviour, object> call = GetCall(mb.GetType(), name);
                if (call == null || !mb.gameObject.IsLive) continue;
                try { call(mb); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void CallAllLive(string name, object arg)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.destroyed && mb.gameObject.IsLive) SendTo(mb, name, arg);
        }

        static void SendTo(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, -1);
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Physics messages reach every script on the object, enabled or not.</summary>
        internal static void SendPhysics(GameObject go, string name, object arg)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.awoken) SendTo(mb, name, arg);
            }
        }

        // ---------------------------------------------------------------- the frame

        /// <summary>One frame of dt real seconds: fixed steps with physics, Update, coroutines, animators, LateUpdate, end of frame, OnGUI, destroys.</summary>
        public static void Frame(float dt)
        {
            Time.BeginFrame(dt);
            RunStarts();

            Time.fixedAccumulator += Time.deltaTime;
            int steps = 0;
            // At most 8 fixed steps run per frame, and the leftover time is dropped; Unity limits
            // catch-up by Time.maximumDeltaTime instead. Example: dt 0.25 with fixedDeltaTime 0.02
            // runs 8 steps covering 0.16 s, and the remaining 0.09 is set to 0.
            while (Time.fixedDeltaTime > 0f && Time.fixedAccumulator >= Time.fixedDeltaTime - 1E-06f && steps < 8)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallAll("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
                RunStarts();
                steps++;
            }
            if (steps == 8) Time.fixedAccumulator = 0f;

            RunStarts();
            CallAll("Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Animator a in Animator.s_animators.ToArray())
                if (a.isActiveAndEnabled) a.Update(Time.deltaTime);
            CallAll("LateUpdate");
            // Coroutines waiting on WaitForEndOfFrame resume here, before OnGUI. In Unity they
            // resume after rendering and OnGUI.
            RunCoroutines(true);
            GUI.Reset();
            CallAll("OnGUI");
            // Objects destroyed in Update, coroutines or LateUpdate still get OnGUI here, because
            // the queue only empties now. Unity destroys them before rendering.
            ProcessDestroys();
            Input.EndFrame();
        }

        /// <summary>Quitting the application: OnApplicationQuit, then the prefs are written.</summary>
        public static void Quit()
        {
            CallAllLive("OnApplicationQuit", null);
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        /// <summary>The application going to the background (true) or coming back (false).</summary>
        public static void ApplicationPause(bool paused)
        {
            CallAllLive("OnApplicationPause", paused);
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.methodName = methodName;
            co.stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.waiting = null;
            co.frame = Time.frameCount;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null) { co.stack.Push(nested); continue; }
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null) co.resumeAt = Time.time + wait.seconds;
                co.waiting = current ?? s_nullYield;
                return;
            }
            co.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.IsLive) { co.done = true; continue; }
                object w = co.waiting;
                if (w is WaitForEndOfFrame)
                {
                    if (endOfFrame) Advance(co);
                    continue;
                }
                if (endOfFrame || co.frame == Time.frameCount) continue;
                if (w is WaitForSeconds && Time.time < co.resumeAt) continue;
                Coroutine other = w as Coroutine;
                if (other != null && !other.done) continue;
                Advance(co);
            }
            s_coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName, Coroutine routine)
        {
            foreach (Coroutine co in s_coroutines)
            {
                if (co.owner != owner) continue;
                if (routine != null && co != routine) continue;
                if (methodName != null && co.methodName != methodName) continue;
                co.done = true;
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            InvokeEntry e = new InvokeEntry();
            e.target = target;
            e.method = method;
            e.due = Time.time + time;
            s_invokes.Add(e);
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            s_invokes.RemoveAll(e => e.target == target && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_invokes.Exists(e => e.target == target && e.method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (e.target.destroyed) { s_invokes.Remove(e); continue; }
                if (Time.time < e.due) continue;
                s_invokes.Remove(e);
                MethodInfo m = FindMethod(e.target.GetType(), e.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called."); continue; }
                try { m.Invoke(e.target, null); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) { s_timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); return; }
            if (obj.pendingDestroy) return;
            obj.pendingDestroy = true;
            s_destroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            for (int i = s_timedDestroys.Count - 1; i >= 0; i--)
            {
                if (Time.time < s_timedDestroys[i].Value) continue;
                ScheduleDestroy(s_timedDestroys[i].Key, 0f);
                s_timedDestroys.RemoveAt(i);
            }
            while (s_destroyQueue.Count > 0)
            {
                Object[] queue = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object obj in queue) DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            // Destroying a Transform destroys its whole game object here. Unity refuses and logs
            // an error saying to destroy the game object instead.
            if (comp is Transform) { go = comp.gameObject; comp = null; }
            if (go != null)
            {
                if (go.IsLive) Deactivate(go);
                CallOnDestroy(go);
                if (go.transform.m_parent != null) go.transform.m_parent.children.Remove(go.transform);
                go.transform.m_parent = null;
                MarkDestroyed(go);
            }
            else if (comp != null)
            {
                if (comp.enabledState) Disable(comp);
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    StopCoroutines(mb, null, null);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
                Detached(comp);
                comp.OnDestroyed();
            }
            else
            {
                obj.destroyed = true;
                obj.OnDestroyed();
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            }
            foreach (Transform child in go.transform.children.ToArray()) CallOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                Detached(c);
                c.OnDestroyed();
            }
            go.destroyed = true;
            s_objects.Remove(go);
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            if ((object)original == null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null) return original.CloneAsset();

            GameObject source = go ?? comp.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceComparer.Instance);
            GameObject copy = CopyHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform)) CopyFields(from, pair.Value, map, 0);
            }

            Transform t = copy.transform;
            if (parent == null)
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
                t.localScale = source.transform.localScale;
            }
            else
            {
                t.m_parent = parent;
                parent.children.Add(t);
                if (worldSpace)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            if (copy.IsLive) Activate(copy);
            return go != null ? (Object)copy : (Object)map[comp];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.SetActiveRaw(source.activeSelf);
            Transform st = source.transform;
            if (st is RectTransform)
            {
                RectTransform ct = EnsureRectTransform(copy);
                RectTransform sr = (RectTransform)st;
                ct.anchorMin = sr.anchorMin;
                ct.anchorMax = sr.anchorMax;
                ct.sizeDelta = sr.sizeDelta;
                ct.pivot = sr.pivot;
            }
            copy.transform.localPosition = st.localPosition;
            copy.transform.localRotation = st.localRotation;
            copy.transform.localScale = st.localScale;
            map[st] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                Attached(cc);
                map[c] = cc;
            }
            foreach (Transform child in st.children)
            {
                if (child.destroyed) continue;
                GameObject cgo = CopyHierarchy(child.gameObject, map);
                cgo.transform.m_parent = copy.transform;
                copy.transform.children.Add(cgo.transform);
            }
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_serialized = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_serialized.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Auto-property backing fields, whose names contain '<', are skipped even with
                    // [field: SerializeField], which Unity does serialize.
                    if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.Name.IndexOf('<') >= 0) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            s_serialized[type] = fields;
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays and lists of lists pass this check and get copied, while Unity does
            // not serialize such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            Object uo = value as Object;
            if ((object)uo != null)
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth > 8) return null;
            object instance;
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            instance = ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
