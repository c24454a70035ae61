using UnityEngine;
using RalsaLio;
using UnityEngine.SceneManagement;

/// <summary>
/// Startup script: optionally wipes PlayerPrefs, then loads the scene named by nextScene.
/// </summary>
public class GameMain : MonoBehaviour
{
    public bool isDeletePlayerPrefs;

    public InitScene nextScene;
    void Start()
    {

        // Wiping happens before the next scene loads, so that scene reads empty prefs.
        if (isDeletePlayerPrefs)
            PlayerPrefs.DeleteAll();

        // The controllers register their message handlers and read PlayerPrefs, so they come
        // after the wipe and before House's preload asks for the level-choose scene.
        new LevelController();
        new MainController();

        // The enum member name is the scene name, so names must match the scenes in the build.
        UnitySingleton<SceneMgr>.Instance.LoadSceneDirect(nextScene.ToString());
    }

    void Update()
    {
    }

}
