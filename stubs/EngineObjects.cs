// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms.
// Part of a plain stand-in that lets the game's scripts run headless; it is not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Equals compares references only, so a destroyed object is not Equals to null here. In
        /// Unity, Equals follows the same rule as ==.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Clones the whole hierarchy with its components; the clone is named "Name(Clone)".</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be cloned here, because a component passed in fails this cast.
            // Unity clones the component's object and returns the copied component.
            GameObject go = (GameObject)original;
            GameObject clone = go.CloneTree(null);
            clone.name = go.name + "(Clone)";
            Engine.AddRoot(clone);
            Engine.Wake(clone);
            return clone;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // This marks the root of the object's hierarchy, so a child keeps its whole root
            // across loads. Unity applies DontDestroyOnLoad only to root objects and warns for
            // others.
            go.transform.root.gameObject.keptOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject root in Engine.roots.ToArray())
            {
                Component c = root.FindInChildren(type, false);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectOfType(typeof(T)) as T;
        }

        internal virtual void MarkDestroyed() { destroyed = true; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keptOnLoad;
        /// <summary>A root of the running world (the scene or the objects kept on load), not an asset.</summary>
        internal bool inWorld;
        /// <summary>Comes from a placeholder prefab: makes the children and components it is asked for.</summary>
        internal bool placeholder;
        /// <summary>On a placeholder prefab and its clones: the paths, from this object, of the children that start inactive.</summary>
        internal string[] startInactive;
        private Transform ownTransform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object gets a RectTransform, whereas Unity gives a new GameObject a plain
            // Transform, so casts to RectTransform succeed here for any object.
            ownTransform = new RectTransform();
            ownTransform.gameObject = this;
            components.Add(ownTransform);
            if (inScene)
            {
                Engine.AddRoot(this);
            }
        }

        public Transform transform { get { return ownTransform; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = ownTransform; t != null; t = t.parentTransform)
                {
                    if (!t.gameObject.active)
                    {
                        return false;
                    }
                }
                return ownTransform.root.gameObject.inWorld;
            }
        }

        public void SetActive(bool value)
        {
            // Only Awake is sent, and only to behaviours not yet awoken. Unity also sends OnEnable
            // on activation and OnDisable on deactivation, and neither is ever sent here.
            active = value;
            if (value)
            {
                Engine.Wake(this);
            }
        }

        /// <summary>Finds an active object by name, or by a path from a root such as "Canvas/Panel".</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject root in Engine.roots.ToArray())
            {
                if (!root.active)
                {
                    continue;
                }
                GameObject found = parts.Length == 1 ? root.FindActiveByName(name) : root.FindActivePath(parts, 0);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private GameObject FindActiveByName(string objName)
        {
            if (this.name == objName)
            {
                return this;
            }
            foreach (Transform child in ownTransform.children)
            {
                GameObject found = child.gameObject.active ? child.gameObject.FindActiveByName(objName) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private GameObject FindActivePath(string[] parts, int index)
        {
            if (this.name != parts[index])
            {
                return null;
            }
            if (index == parts.Length - 1)
            {
                return this;
            }
            foreach (Transform child in ownTransform.children)
            {
                GameObject found = child.gameObject.active ? child.gameObject.FindActivePath(parts, index + 1) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType);
            Attach(c);
            c.OnAttached();
            if (c is MonoBehaviour && activeInHierarchy)
            {
                Engine.Awake((MonoBehaviour)c);
            }
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour)
            {
                Engine.behaviours.Add((MonoBehaviour)c);
            }
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            // On a placeholder object, a missing non-abstract type is added and returned, where
            // Unity would return null.
            return placeholder && !type.IsAbstract ? AddComponent(type) : null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive) where T : Component
        {
            Component c = FindInChildren(typeof(T), includeInactive);
            if (c == null && placeholder)
            {
                // On a placeholder, inactive children are searched too, and failing that, the
                // component is added to this object. Unity would give null.
                c = FindInChildren(typeof(T), true) ?? AddComponent(typeof(T));
            }
            return (T)c;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> list = new List<T>();
            CollectInChildren(list);
            return list.ToArray();
        }

        internal Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !active)
            {
                return null;
            }
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            foreach (Transform child in ownTransform.children)
            {
                Component found = child.gameObject.FindInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private void CollectInChildren<T>(List<T> list) where T : Component
        {
            if (!active)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T)
                {
                    list.Add((T)c);
                }
            }
            foreach (Transform child in ownTransform.children)
            {
                child.gameObject.CollectInChildren(list);
            }
        }

        /// <summary>Copies this object, its components and its children; the copy has no parent yet.</summary>
        internal GameObject CloneTree(Transform parent)
        {
            GameObject clone = new GameObject(name, false);
            clone.active = active;
            clone.placeholder = placeholder;
            clone.startInactive = startInactive;
            clone.ownTransform.CopyLocal(ownTransform);
            if (parent != null)
            {
                clone.ownTransform.parentTransform = parent;
                parent.children.Add(clone.ownTransform);
            }
            foreach (Component c in components)
            {
                if (c != ownTransform)
                {
                    clone.Attach(c.CloneComponent());
                }
            }
            foreach (Transform child in ownTransform.children)
            {
                child.gameObject.CloneTree(clone.ownTransform);
            }
            return clone;
        }

        internal override void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component c in components.ToArray())
            {
                c.MarkDestroyed();
            }
            foreach (Transform child in ownTransform.children.ToArray())
            {
                child.gameObject.MarkDestroyed();
            }
        }
    }

    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform { get { return owner.transform; } }
        public new string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }

        /// <summary>Called once right after AddComponent attached this component.</summary>
        internal virtual void OnAttached() { }

        /// <summary>A copy for a cloned object; listeners added at run time are not copied, as in Unity.</summary>
        internal virtual Component CloneComponent()
        {
            // MemberwiseClone is shallow, so fields holding lists, arrays or other references are
            // shared between original and copy. Unity's Instantiate gives the clone its own copies
            // of serialized fields.
            return (Component)MemberwiseClone();
        }

        internal override void MarkDestroyed()
        {
            destroyed = true;
            if (owner != null)
            {
                owner.components.Remove(this);
            }
            if (this is MonoBehaviour)
            {
                Engine.behaviours.Remove((MonoBehaviour)this);
            }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain flag here, and setting it sends no OnEnable or OnDisable as Unity does,
        /// though a disabled behaviour still gets no Start or Update.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        private Vector3 localPos;
        private Vector3 scale = Vector3.one;
        private Rotation localRot = Rotation.identity;

        public Transform parent { get { return parentTransform; } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale); }
        }

        internal Rotation rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : parentTransform.rotation.Inverse() * value; }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                {
                    return localPos;
                }
                return parentTransform.position + parentTransform.rotation.Apply(Vector3.Scale(parentTransform.lossyScale, localPos));
            }
            set
            {
                if (parentTransform == null)
                {
                    localPos = value;
                    return;
                }
                Vector3 s = parentTransform.lossyScale;
                Vector3 v = parentTransform.rotation.Inverse().Apply(value - parentTransform.position);
                localPos = new Vector3(Divide(v.x, s.x), Divide(v.y, s.y), Divide(v.z, s.z));
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.ToEuler(); }
            set { rotation = Rotation.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.ToEuler(); }
            set { localRot = Rotation.Euler(value); }
        }

        public void Rotate(Vector3 eulers)
        {
            localRot = localRot * Rotation.Euler(eulers);
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Rotation rot = rotation;
            Vector3 lossy = lossyScale;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else
            {
                Engine.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                scale = new Vector3(Divide(lossy.x, ps.x), Divide(lossy.y, ps.y), Divide(lossy.z, ps.z));
            }
            Engine.Wake(gameObject);
        }

        /// <summary>Finds a child by a path of names, inactive children included.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                // A placeholder makes any missing child on demand, so Find never gives null below
                // one. Unity's Find gives null for a missing child.
                if (next == null && current.gameObject.placeholder)
                {
                    GameObject made = new GameObject(part, false);
                    made.placeholder = true;
                    made.transform.parentTransform = current;
                    current.children.Add(made.transform);
                    made.active = !ListedInactive(made.transform);
                    next = made.transform;
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        /// <summary>Whether the prefab file it was made from lists this object's path among those that start inactive.</summary>
        private static bool ListedInactive(Transform made)
        {
            string path = made.gameObject.name;
            for (Transform t = made.parentTransform; t != null; path = t.gameObject.name + "/" + path, t = t.parentTransform)
            {
                if (t.gameObject.startInactive != null)
                {
                    return Array.IndexOf(t.gameObject.startInactive, path) >= 0;
                }
            }
            return false;
        }

        internal void CopyLocal(Transform other)
        {
            localPos = other.localPos;
            scale = other.scale;
            localRot = other.localRot;
            if (this is RectTransform)
            {
                ((RectTransform)this).sizeDelta = ((RectTransform)other).sizeDelta;
                ((RectTransform)this).pivot = ((RectTransform)other).pivot;
            }
        }

        private static float Divide(float a, float b) { return Math.Abs(b) < 1e-6f ? a : a / b; }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>Width and height; new UI objects start at 100 x 100, as in Unity.</summary>
        public Vector2 sizeDelta = new Vector2(100, 100);
    }
}
