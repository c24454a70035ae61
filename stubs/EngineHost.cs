// Stand-in for the Unity engine: what the host (example/) and the tests use to drive it in place of the
// Unity player. Part of a plain stand-in that lets the game's scripts run headless; it is not Unity.
using System;
using System.Globalization;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Where Resources is read from (Application.dataPath).</summary>
        public static string DataPath
        {
            get { return Application.data; }
            set { Application.data = value; }
        }

        /// <summary>Where PlayerPrefs.txt is kept (Application.persistentDataPath).</summary>
        public static string PersistentDataPath
        {
            get { return Application.persistent; }
            set { Application.persistent = value; }
        }

        /// <summary>The builder lays out a scene's root objects when the scene is loaded.</summary>
        public static void AddScene(string name, Action build)
        {
            Engine.sceneBuilders[name] = build;
        }

        public static void Start(string firstScene)
        {
            Engine.LoadNow(firstScene);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame();
            }
        }

        /// <summary>Runs the frames of that many simulated seconds.</summary>
        public static void Wait(float seconds)
        {
            RunFrames((int)Math.Round(seconds / Time.deltaTime));
        }

        public static string ActiveScene { get { return Engine.activeScene; } }

        /// <summary>Names joined by "/" from a scene root; "name#N" picks the N-th child of that name. Inactive objects are found too.</summary>
        public static GameObject Find(string path)
        {
            Transform current = null;
            foreach (string part in path.Split('/'))
            {
                string name = part;
                int nth = 0;
                int hash = part.LastIndexOf('#');
                if (hash > 0 && int.TryParse(part.Substring(hash + 1), out nth))
                {
                    name = part.Substring(0, hash);
                }
                Transform next = null;
                foreach (Transform candidate in current == null ? RootTransforms() : current.children.ToArray())
                {
                    if (candidate.gameObject.name == name && nth-- == 0)
                    {
                        next = candidate;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current == null ? null : current.gameObject;
        }

        private static Transform[] RootTransforms()
        {
            return Engine.roots.ConvertAll(go => go.transform).ToArray();
        }

        /// <summary>
        /// Clicks a Button or Toggle as a pointer would: the mouse button goes down over it in the next frame
        /// and up in the one after. False when it is missing, inactive or not interactable.
        /// </summary>
        public static bool Click(string path)
        {
            GameObject go = Find(path);
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            Input.PressMouse(0, go.transform.position);
            foreach (Component c in go.components.ToArray())
            {
                Selectable s = c as Selectable;
                if (s == null || !s.enabled || !s.interactable)
                {
                    continue;
                }
                if (s is Button)
                {
                    ((Button)s).onClick.Invoke();
                    return true;
                }
                if (s is Toggle)
                {
                    ((Toggle)s).isOn = !((Toggle)s).isOn;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Sends an EventTrigger event whose pointer has moved dx, dy since it was pressed.</summary>
        public static bool SendEvent(string path, EventTriggerType type, float dx, float dy)
        {
            GameObject go = Find(path);
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            Vector2 press = RectTransformUtility.WorldToScreenPoint(null, go.transform.position);
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.pressPosition = press;
            data.position = press + new Vector2(dx, dy);
            bool sent = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is EventTrigger && ((EventTrigger)c).enabled)
                {
                    ((EventTrigger)c).Send(type, data);
                    sent = true;
                }
            }
            return sent;
        }

        /// <summary>Holds the key down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.PressKey(key);
        }

        /// <summary>The hierarchy of the scene, or below the path: name, active, local position and widget state.</summary>
        public static string Tree(string path = null)
        {
            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(path))
            {
                foreach (GameObject root in Engine.roots.ToArray())
                {
                    if (root.hideFlags == HideFlags.None)
                    {
                        Print(sb, root.transform, 0);
                    }
                }
            }
            else
            {
                GameObject go = Find(path);
                if (go == null)
                {
                    return "(no object at " + path + ")\n";
                }
                Print(sb, go.transform, 0);
            }
            return sb.ToString();
        }

        private static void Print(StringBuilder sb, Transform t, int depth)
        {
            GameObject go = t.gameObject;
            Vector3 p = t.localPosition;
            sb.Append(' ', depth * 2).Append(go.name);
            if (!go.activeSelf)
            {
                sb.Append(" [inactive]");
            }
            if (p != Vector3.zero)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, " @({0:0.#}, {1:0.#})", p.x, p.y));
            }
            foreach (Component c in go.components)
            {
                if (c is Text)
                {
                    sb.Append(" text=\"").Append(((Text)c).text).Append('"');
                }
                else if (c is Toggle)
                {
                    sb.Append(" toggle=").Append(((Toggle)c).isOn ? "on" : "off");
                }
                else if (c is Slider)
                {
                    sb.Append(" slider=").Append(((Slider)c).value.ToString("0.##", CultureInfo.InvariantCulture));
                }
                else if (c is Image && ((Image)c).fillAmount < 1)
                {
                    sb.Append(" fill=").Append(((Image)c).fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
                }
                else if (c is Button && !((Button)c).interactable)
                {
                    sb.Append(" [not interactable]");
                }
            }
            sb.Append('\n');
            foreach (Transform child in t.children)
            {
                Print(sb, child, depth + 1);
            }
        }
    }
}
