// Stands in for Unity's UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour: objects, hierarchy, life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }

    public class Object
    {
        [NonSerialized] internal bool mDestroyed;
        [NonSerialized] string mName = "";
        public HideFlags hideFlags;

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.mGameObject, null) ? c.mGameObject.name : mName; }
            set { if (this is Component c && !ReferenceEquals(c.mGameObject, null)) c.mGameObject.name = value; else mName = value; }
        }

        static bool mIsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
        public static bool operator ==(Object a, Object b) { return mIsNull(a) ? mIsNull(b) : !mIsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !mIsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && mDestroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Clone.Copy(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone.Copy(original, parent); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Clone.Copy(original, null);
            Transform t = copy is GameObject g ? g.transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone.Copy(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone.Copy(original, parent); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!mIsNull(obj)) Engine.mDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        /// <summary>Every active one in the scene, in hierarchy order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Engine.AllSceneObjects())
                if (g.activeInHierarchy) found.AddRange(g.mComponents.OfType<T>());
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> mComponents = new List<Component>();
        [NonSerialized] internal bool mActive = true;
        [NonSerialized] internal bool mIsAsset;
        /// <summary>
        /// Unity throws when an undefined tag is assigned; this stub stores any string.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false, components.Contains(typeof(RectTransform)))
        {
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            mIsAsset = asset;
            mAddComponent(typeof(Transform));
            if (!asset) Engine.mRoots.Add(this);
        }
        internal GameObject(string name, bool asset, bool rect) : this(name, asset)
        {
            if (rect) { mComponents.Clear(); mAddComponent(typeof(RectTransform)); }
        }

        public Transform transform { get { return (Transform)mComponents[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return mActive; } }
        public bool activeInHierarchy
        {
            get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        internal bool mInScene { get { return !mIsAsset && !mDestroyed && transform.root.gameObject.mRootInScene; } }
        internal bool mRootInScene { get { return Engine.mRoots.Contains(this); } }

        internal Component mAddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = mAddComponent(type);
            if (mInScene && activeInHierarchy) Engine.Activate(new[] { c });
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents) if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            Component[] all = GetComponentsInChildren(typeof(T), includeInactive);
            return all.Length > 0 ? (T)(object)all[0] : default(T);
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            mCollect(type, includeInactive, found);
            return found.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }
        void mCollect(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in mComponents) if (!c.mDestroyed && type.IsInstanceOfType(c)) found.Add(c);
            foreach (Transform child in transform.mChildren) child.gameObject.mCollect(type, includeInactive, found);
        }

        public void SetActive(bool value)
        {
            if (mActive == value) return;
            bool before = activeInHierarchy;
            List<Component> affected = new List<Component>();
            if (!value && before) mCollect(typeof(Component), false, affected);
            mActive = value;
            if (!mInScene) return;
            if (value && activeInHierarchy) { mCollect(typeof(Component), false, affected); Engine.Activate(affected); }
            else if (!value && before) Engine.Deactivate(affected);
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in mComponents.ToArray())
                if (c is MonoBehaviour) Engine.CallMessage(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            // Unity reads a name containing / as a hierarchy path. This stub only compares each
            // object's own name, so such a name matches only an object literally named that way.
            foreach (GameObject g in Engine.AllSceneObjects()) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in Engine.AllSceneObjects()) if (g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;
        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return mGameObject.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (gameObject.mInScene && gameObject.activeInHierarchy)
                {
                    if (value) Engine.Activate(new Component[] { this });
                    else Engine.CallMessage(this, "OnDisable", null);
                }
            }
        }
        internal bool isActiveAndEnabled { get { return mEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            Engine.mCoroutines.Add(co);
            co.Step();
            return co;
        }
        // As in Unity, the name stops only coroutines started by that name; IEnumerator starts carry none.
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in Engine.mCoroutines) if (co.mOwner == this && co.mName == methodName) co.mDone = true;
        }
        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal string mName;
        internal bool mDone;
        readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        float mResumeAt;
        Coroutine mWaitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { mOwner = owner; mStack.Push(routine); }

        internal bool Ready { get { return Time.time >= mResumeAt && (mWaitFor == null || mWaitFor.mDone); } }

        internal void Step()
        {
            while (!mDone)
            {
                if (mOwner == null || !mOwner.gameObject.activeInHierarchy) { mDone = true; return; }
                IEnumerator top = mStack.Peek();
                if (!top.MoveNext())
                {
                    mStack.Pop();
                    if (mStack.Count == 0) mDone = true;
                    continue;
                }
                object y = top.Current;
                mWaitFor = null;
                mResumeAt = 0;
                if (y is WaitForSeconds w) mResumeAt = Time.time + w.mSeconds;
                else if (y is Coroutine c) mWaitFor = c;
                else if (y is IEnumerator e) { mStack.Push(e); continue; }
                return;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
