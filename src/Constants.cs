/// <summary>
/// Scene names as used by SceneManager.LoadScene.
/// </summary>
public static class SCENE
{
    public const string Game = "Game", Choose = "Choose", Loading = "Loading";
}

/// <summary>
/// Scenes GameMain can start with; the member name is the scene name.
/// </summary>
public enum InitScene
{
    House
}

public static class CONSTANT
{
    /// <summary>
    /// Loading-scene slider units per second.
    /// </summary>
    public const float LoadingSpeed = 1f;

    /// <summary>
    /// Preload progress units per second.
    /// </summary>
    public const float PreLoadResourceSpeed = 2f;

    /// <summary>
    /// Seconds between two successive piece removals in one elimination.
    /// </summary>
    public const float ELIMINATION_INTERVAL = 0.1f;

    /// <summary>
    /// Delay before a removed piece is sent to the task panel. The panel raises the goal count 1 s
    /// after that, so it is raised at 1.5 s, before ONCE_ELIMINATION_ENDED (at least 2.5 s).
    /// </summary>
    public const float DELAY_NormalElimination_NORMAL_UpdateTaskView = 0.5f;

    /// <summary>
    /// Delay before a removed piece counts as finished; the refill follows, then 1 s, a rescan,
    /// and 1 s more before ONCE_ELIMINATION_ENDED.
    /// </summary>
    public const float DELAY_NormalElimination_NORMAL_NotifyEliminationFinish = 0.5f;

    /// <summary>
    /// Scales the fall durations (0.7 + 0.18 + 0.12 s); 1 keeps them within the 1 s wait after a
    /// refill.
    /// </summary>
    public const float Fill_Speed = 1f;
}

/// <summary>
/// Prefabs UIHouse preloads into ResMgr's cache.
/// </summary>
public static class PRE_LOAD_RESOURCE
{
    public static string[] resource =
    {
        "Prefabs/digit",
        "Prefabs/layout item",
        "Prefabs/elimination effect",
        "Prefabs/score",
        "Prefabs/score star effect",
        "Prefabs/Toast/Image toast"
    };
}
