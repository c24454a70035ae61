/*
 * Gives two lazy singleton bases: Singleton<T> builds a plain object with new T() on first
 * Instance access, while UnitySingleton<T> reuses an existing scene component or creates a hidden,
 * persistent GameObject to host one. Awake keeps the first component that registers and destroys
 * the GameObject of any later copy, so one instance survives scene loads.
 */
using UnityEngine;

namespace RalsaLio {
    public abstract class Singleton<T> where T : new() {
        private static object _lock = new object();
        // 线程安全
        protected Singleton() {}
 
        private static T _instance;

        public static T Instance {
            get {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on the lock from creating a second
                // T.
                if (_instance == null) {
                    lock (_lock) {
                        if (_instance == null) {
                            _instance = new T();
                        }
                    }
                }
                return _instance;
            }
        }
    }

    // 继承MonoBehaviour
    public class UnitySingleton<T> : MonoBehaviour where T : UnityEngine.Component {
        private static T _instance;

        public static T Instance {
            get {
                // 若为空，先查找对象
                if (_instance == null) {
                _instance = FindObjectOfType(typeof(T)) as T;

                    if (_instance == null) {
                        // 创建新对象
                        GameObject obj = new GameObject();
                        obj.hideFlags = HideFlags.HideAndDontSave;
                        // 反射拿类型，附加到身上
                        _instance = (T) obj.AddComponent(typeof(T));
                        // 常用DontDestroyOnLoad，让其跨场景保留
                        // 所有子组件都会保留，若不想每个都加，可配置在Unity面板上
                        DontDestroyOnLoad(obj);
                    }
                }
                return _instance;
            }
        }

        public virtual void Awake() {
            DontDestroyOnLoad(gameObject);
            if (_instance == null) {
                _instance = this as T;
            }
            else {
                Destroy(gameObject);
            }
        }
    }
}
