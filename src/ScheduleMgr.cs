using RalsaLio;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScheduleMgr : UnitySingleton<ScheduleMgr> {
    /// <summary>
    /// Callbacks run every frame in the order they were added. Adding the same one twice makes it
    /// run twice per frame, and each remove drops one copy.
    /// </summary>
    private event System.Action updateEvents;

    // Start is called before the first frame update
    void Start() {
    
    }

    // Update is called once per frame
    void Update() {
        updateEvents?.Invoke();
    }

    public void AddUpdateEvent(System.Action cb) {
        updateEvents += cb;
    }

    public void RemoveUpdateEvent(System.Action cb) {
        updateEvents -= cb;
    }

    // 监听updateEvents回调，每次切换场景时移除
    public void AddUpdateEventInCurrentScene(System.Action eventCallback) {
        AddUpdateEvent(eventCallback);
        // 每次切换场景时移除
        UnityEngine.Events.UnityAction<Scene, Scene> cb = null;
        // Unsubscribes itself, so the callback is removed at the next active-scene change only.
        cb = (Scene s1, Scene s2) => {
            RemoveUpdateEvent(eventCallback);
            SceneManager.activeSceneChanged -= cb;
        };

        // Listen to event of activeSceneChanged
        SceneManager.activeSceneChanged += cb;
    }
}
