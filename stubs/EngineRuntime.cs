// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): MonoBehaviour, coroutines,
// scenes and the frame loop. Part of a plain stand-in that lets the game's scripts run headless; it is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This starts even when the object is inactive, whereas Unity refuses with an error in
            // that case. As in Unity, the routine runs to its first yield at once.
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        internal override Component CloneComponent()
        {
            MonoBehaviour copy = (MonoBehaviour)base.CloneComponent();
            copy.awoken = false;
            copy.started = false;
            return copy;
        }

        /// <summary>Calls a private or public method with no parameters by name, as Unity does for its messages.</summary>
        internal void Call(string method)
        {
            MethodInfo m = Engine.FindMessage(GetType(), method);
            if (m != null)
            {
                m.Invoke(this, null);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private int resumeFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool OwnerAlive { get { return owner != null && owner.gameObject.activeInHierarchy; } }

        /// <summary>True when the coroutine may go on in this phase of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (Engine.frame < resumeFrame)
            {
                return false;
            }
            if (waitingFor is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (waitingFor is AsyncOperation)
            {
                return ((AsyncOperation)waitingFor).isDone;
            }
            if (waitingFor is WWW)
            {
                return ((WWW)waitingFor).isDone;
            }
            if (waitingFor is Coroutine)
            {
                return ((Coroutine)waitingFor).done;
            }
            return true;
        }

        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                waitingFor = top.Current;
                if (waitingFor is IEnumerator)
                {
                    stack.Push((IEnumerator)waitingFor);
                    continue;
                }
                // Whatever is yielded, the coroutine goes on no earlier than the next frame,
                // except a wait for the end of the frame inside a running frame.
                resumeFrame = waitingFor is WaitForEndOfFrame && Engine.inFrame ? Engine.frame : Engine.frame + 1;
                return;
            }
            done = true;
        }
    }

    /// <summary>The running world: roots, behaviours, coroutines, scenes and the frame loop.</summary>
    internal static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static List<AsyncOperation> sceneLoads = new List<AsyncOperation>();
        internal static string activeScene = string.Empty;
        internal static int frame;
        internal static bool inFrame;

        internal static void AddRoot(GameObject go)
        {
            go.inWorld = true;
            roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            go.inWorld = false;
            roots.Remove(go);
        }

        internal static MethodInfo FindMessage(Type type, string method)
        {
            (Type, string) key = (type, method);
            MethodInfo m;
            if (!messages.TryGetValue(key, out m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = m;
            }
            return m;
        }

        internal static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            mb.Call("Awake");
        }

        /// <summary>Awakes the behaviours of an object that has become active in the world.</summary>
        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            Collect(go, list);
            foreach (MonoBehaviour mb in list)
            {
                if (!mb.awoken && !mb.destroyed)
                {
                    Awake(mb);
                }
            }
        }

        private static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.active)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour)
                {
                    list.Add((MonoBehaviour)c);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, list);
            }
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        /// <summary>One frame: scene switch, Start, Update, coroutines, end of frame, deferred destroys.</summary>
        internal static void Frame()
        {
            frame++;
            inFrame = true;
            Time.Advance();
            Input.BeginFrame();
            SwitchScenes();

            MonoBehaviour[] snapshot = behaviours.ToArray();
            foreach (MonoBehaviour mb in snapshot)
            {
                if (Runs(mb) && !mb.started)
                {
                    if (!mb.awoken)
                    {
                        Awake(mb);
                    }
                    mb.started = true;
                    mb.Call("Start");
                }
            }
            foreach (MonoBehaviour mb in snapshot)
            {
                if (Runs(mb) && mb.started)
                {
                    // Only Awake, Start and Update are sent in a frame. Unity's FixedUpdate,
                    // LateUpdate, OnEnable, OnDisable and OnDestroy are never called here.
                    mb.Call("Update");
                }
            }

            RunCoroutines(false);
            RunCoroutines(true);
            foreach (Object obj in pendingDestroy.ToArray())
            {
                Detach(obj);
            }
            pendingDestroy.Clear();
            Input.EndFrame();
            inFrame = false;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && !c.OwnerAlive)
                {
                    c.done = true;
                }
                if (!c.done && c.Ready(endOfFrame))
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void Detach(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                Transform t = go.transform;
                if (t.parentTransform != null)
                {
                    t.parentTransform.children.Remove(t);
                }
                else
                {
                    RemoveRoot(go);
                }
            }
            obj.MarkDestroyed();
        }

        /// <summary>A pending LoadScene, or an async load whose activation is allowed, switches here.</summary>
        private static void SwitchScenes()
        {
            foreach (AsyncOperation op in sceneLoads.ToArray())
            {
                // Async loads here reach 0.9 in one frame and switch on the next, however large
                // the scene. In Unity, progress follows the real load.
                if (op.progress < 0.9f)
                {
                    op.progress = 0.9f;
                }
                else if (op.allowSceneActivation)
                {
                    sceneLoads.Remove(op);
                    LoadNow(op.sceneName);
                    op.progress = 1;
                    op.isDone = true;
                }
            }
        }

        internal static void LoadNow(string scene)
        {
            // An unknown scene throws here, whereas Unity logs an error and leaves the current
            // scene loaded.
            if (!sceneBuilders.ContainsKey(scene))
            {
                throw new ArgumentException("Scene '" + scene + "' couldn't be loaded: the host has no such scene");
            }
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.keptOnLoad)
                {
                    RemoveRoot(root);
                    root.MarkDestroyed();
                }
            }
            Scene previous = new Scene(activeScene);
            activeScene = scene;
            sceneBuilders[scene]();
            SceneManager.RaiseActiveSceneChanged(previous, new Scene(scene));
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }

        /// <summary>The switch happens at the start of the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            AsyncOperation op = LoadSceneAsync(sceneName);
            op.progress = 0.9f;
        }

        /// <summary>Progress stops at 0.9 while allowSceneActivation is false.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            op.sceneName = sceneName;
            Engine.sceneLoads.Add(op);
            return op;
        }

        internal static void RaiseActiveSceneChanged(Scene previous, Scene current)
        {
            if (activeSceneChanged != null)
            {
                activeSceneChanged(previous, current);
            }
        }
    }
}
