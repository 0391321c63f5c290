// Stands in for Unity's player loop: frames in simulated time, life-cycle messages, coroutines, deferred destroys,
// scene loading, and the host calls (input, clicks, scene loaders) that the example and tests make.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static List<GameObject> mRoots = new List<GameObject>();
        internal static List<Coroutine> mCoroutines = new List<Coroutine>();
        internal static List<KeyValuePair<Object, float>> mDestroyQueue = new List<KeyValuePair<Object, float>>();
        internal static List<KeyValuePair<float, Action>> mTimers = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<string, Action> mSceneLoaders = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo> mMethods = new Dictionary<string, MethodInfo>();
        internal static string mPendingScene;
        internal static bool mMouseButton;
        internal static List<Touch> mTouches = new List<Touch>();
        internal static HashSet<KeyCode> mKeys = new HashSet<KeyCode>();

        /// <summary>Clears every scene object, coroutine, input and asset cache, and restarts simulated time.</summary>
        public static void Reset()
        {
            foreach (GameObject g in mRoots.ToArray()) mMarkDestroyed(g);
            mRoots.Clear();
            mCoroutines.Clear();
            mDestroyQueue.Clear();
            mTimers.Clear();
            mPendingScene = null;
            mMouseButton = false;
            mTouches.Clear();
            mKeys.Clear();
            Time.time = Time.realtimeSinceStartup = 0;
            Random.InitState(0);
            Resources.mCache.Clear();
            EventSystem.current = null;
            Graphics.mScreen = null;
        }

        public static void RegisterScene(string name, Action loader) { mSceneLoaders[name] = loader; }

        /// <summary>Replaces the scene at once: its objects are destroyed and the registered loader builds the new one.</summary>
        public static void LoadScene(string name)
        {
            mPendingScene = null;
            foreach (GameObject g in mRoots.ToArray()) DestroyNow(g);
            Debug.Log("Scene loaded: " + name);
            mSceneLoaders[name]();
        }

        public static void SetMouseButton(bool down) { mMouseButton = down; }
        public static void SetTouch(bool down, Vector2 position)
        {
            mTouches.Clear();
            if (down) mTouches.Add(new Touch { position = position });
        }
        public static void SetKey(KeyCode key, bool down) { if (down) mKeys.Add(key); else mKeys.Remove(key); }

        /// <summary>A pointer click: OnPointerClick on the object's active, enabled handlers.</summary>
        public static void Click(GameObject target)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            foreach (Component c in target.mComponents.ToArray())
                if (c is IPointerClickHandler h && (!(c is Behaviour b) || b.isActiveAndEnabled)) h.OnPointerClick(data);
        }

        /// <summary>Runs one frame: Start, Update, coroutines, timers, then destroys and a pending scene load.</summary>
        public static void Step()
        {
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Time.realtimeSinceStartup += FrameTime;
            List<MonoBehaviour> live = mLiveBehaviours();
            foreach (MonoBehaviour b in live)
                if (!b.mStarted && b.isActiveAndEnabled && !b.mDestroyed)
                {
                    b.mStarted = true;
                    if (CallMessage(b, "Start", null) is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
                }
            foreach (MonoBehaviour b in live)
                if (b.mStarted && b.isActiveAndEnabled && !b.mDestroyed) CallMessage(b, "Update", null);
            foreach (Coroutine co in mCoroutines.ToArray()) if (!co.mDone && co.Ready) co.Step();
            // Unity orders camera rendering by Camera.depth; this stub ignores depth and only
            // draws cameras that have a target texture before those that don't, keeping hierarchy
            // order within each group.
            foreach (Camera c in Object.FindObjectsOfType<Camera>().OrderBy(c => c.targetTexture == null))
                if (c.enabled) c.Render();
            mCoroutines.RemoveAll(co => co.mDone);
            foreach (KeyValuePair<float, Action> t in mTimers.ToArray())
                if (t.Key <= Time.time) { mTimers.Remove(t); t.Value(); }
            // Unity finishes queued destroys after the frame's Update loop but before rendering.
            // This stub renders cameras and fires timers first, so an object destroyed with no
            // delay is still drawn in the frame that queued it.
            foreach (KeyValuePair<Object, float> d in mDestroyQueue.ToArray())
                if (d.Value <= Time.time) { mDestroyQueue.Remove(d); DestroyNow(d.Key); }
            if (mPendingScene != null) LoadScene(mPendingScene);
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            Stack<Transform> stack = new Stack<Transform>();
            for (int i = mRoots.Count - 1; i >= 0; i--) stack.Push(mRoots[i].transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.mDestroyed) continue;
                yield return t.gameObject;
                for (int i = t.mChildren.Count - 1; i >= 0; i--) stack.Push(t.mChildren[i]);
            }
        }

        static List<MonoBehaviour> mLiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in AllSceneObjects().ToList())
                if (g.activeInHierarchy) list.AddRange(g.mComponents.OfType<MonoBehaviour>());
            return list;
        }

        internal static void Activate(IEnumerable<Component> components)
        {
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.mDestroyed || !b.gameObject.activeInHierarchy) continue;
                if (!b.mAwoken) { b.mAwoken = true; CallMessage(b, "Awake", null); }
                if (b.mEnabled && !b.mDestroyed && b.gameObject.activeInHierarchy) CallMessage(b, "OnEnable", null);
            }
        }

        internal static void Deactivate(IEnumerable<Component> components)
        {
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour b) || !b.mAwoken || b.mDestroyed) continue;
                foreach (Coroutine co in mCoroutines) if (co.mOwner == b) co.mDone = true;
                if (b.mEnabled) CallMessage(b, "OnDisable", null);
            }
        }

        internal static void ActiveChanged(GameObject g, bool wasActive)
        {
            bool now = g.mInScene && g.activeInHierarchy;
            if (now == wasActive) return;
            Component[] all = g.GetComponentsInChildren(typeof(Component), !now);
            if (now) Activate(all); else Deactivate(all);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g)
            {
                if (g.mInScene && g.activeInHierarchy) Deactivate(g.GetComponentsInChildren(typeof(Component), false));
                foreach (MonoBehaviour b in g.GetComponentsInChildren<MonoBehaviour>(true))
                    if (b.mAwoken) CallMessage(b, "OnDestroy", null);
                if (g.transform.mParent != null) g.transform.mParent.mChildren.Remove(g.transform);
                mRoots.Remove(g);
                mMarkDestroyed(g);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b && b.mAwoken)
                {
                    if (b.isActiveAndEnabled) Deactivate(new Component[] { b });
                    CallMessage(b, "OnDestroy", null);
                }
                // Unity refuses to destroy a Transform and logs an error. This stub removes any
                // component, a Transform included, and GameObject.transform reads whichever
                // component is first in the list.
                c.gameObject.mComponents.Remove(c);
                c.mDestroyed = true;
            }
            else obj.mDestroyed = true;
        }

        static void mMarkDestroyed(GameObject g)
        {
            g.mDestroyed = true;
            foreach (Component c in g.mComponents) c.mDestroyed = true;
            foreach (Transform child in g.transform.mChildren) mMarkDestroyed(child.gameObject);
        }

        /// <summary>The image the screen shows: the blank image of the camera whose drawing reached it.</summary>
        public static Texture Screen { get { return Graphics.mScreen; } }

        /// <summary>A two-argument message; true when the type has it.</summary>
        internal static bool CallMessage(Component c, string methodName, object arg0, object arg1)
        {
            MethodInfo m = mFindMessage(c, methodName, 2);
            if (m == null || m.GetParameters().Length != 2) return false;
            try { m.Invoke(c, new[] { arg0, arg1 }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            return true;
        }

        static MethodInfo mFindMessage(Component c, string methodName, int maxParameters)
        {
            string key = c.GetType().FullName + "." + methodName + "/" + maxParameters;
            if (!mMethods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length <= maxParameters);
                mMethods[key] = m;
            }
            return m;
        }

        /// <summary>Calls a message by name on the type or its base types, private too; exceptions are logged, as Unity does.</summary>
        internal static object CallMessage(Component c, string methodName, object arg)
        {
            MethodInfo m = mFindMessage(c, methodName, 1);
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
        }
    }
}
