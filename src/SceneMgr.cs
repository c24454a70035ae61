/*
 * Switches scenes three ways: a direct load that kills every DOTween tween first and calls back
 * once the active scene changes, a route through the Loading scene whose Slider is eased toward
 * the real async progress before activation, and a plain async load.
 */
using DG.Tweening;
using RalsaLio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneMgr : UnitySingleton<SceneMgr> {

    // 获取总进度条进度，获取进度条gameObject
    private float targetValue;
    private Slider slider;
    private string nextScene;

    public void LoadScene(string scene, System.Action finishCallback) {
        // Exit
        Exit();

        // loadScene
        SceneManager.LoadScene(scene);

        // cb starts as null so the lambda can refer to itself and unsubscribe after its first run,
        // making finishCallback fire only once.
        UnityEngine.Events.UnityAction<Scene, Scene> cb = null;
        cb = (Scene s1, Scene s2) => {
            Debug.Log("activeSceneChanged");
            finishCallback();
            SceneManager.activeSceneChanged -= cb;
        };

        // Listen to event of activeSceneChanged
        SceneManager.activeSceneChanged += cb;
    }

    private void Exit() {
        // 清除所有DoTween
        DOTween.KillAll(false);
    }

    public void LoadScene(string scene) {

        nextScene = scene;
        // 跳转到加载场景
        UnityEngine.SceneManagement.SceneManager.LoadScene(SCENE.Loading);

        StartCoroutine(Load());
    }

    private IEnumerator Load() {
        // Waits one frame so the Loading scene, requested just before, is active and its Slider
        // can be found.
        yield return null;

        // 获取总进度条进度，获取进度条gameObject
        slider = FindObjectOfType<Slider>();

        // 异步加载场景
        AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (nextScene);
        // 禁止将要加载的场景激活
        async.allowSceneActivation = false;
        while(!async.isDone){
            targetValue = async.progress;
            // With activation off the progress stops at 0.9, so that point counts as full;
            // activation is allowed only after the slider has caught up to 1.
            if (async.progress >= .9f) {
                targetValue = 1.0f;
            }

            if (slider.value < targetValue) {
                // 进度条叠加offset增长
                slider.value = Mathf.Clamp(slider.value + Time.deltaTime * CONSTANT.LoadingSpeed, 0, targetValue);
            } else if (targetValue == 1f && slider.value >= targetValue) {
                async.allowSceneActivation = true;
            }
            yield return null;
        }
    }

    public void LoadSceneDirect(string scene) {
        nextScene = scene;
        StartCoroutine(LoadDirect());
    }

    private IEnumerator LoadDirect() {
        yield return null;

        // 异步加载场景
        AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (nextScene);
        yield return async;
    }
}
