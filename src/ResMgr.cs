/*
 * Loads Resources assets and scenes through coroutines on a persistent singleton. PreLoadResource
 * starts one PreLoad per path; each writes its eased progress to progressDic and, at 1, caches the
 * asset in the static resDic, which AsyncLoad and Load<T> check before loading. AsyncLoadScene
 * parks a scene at its ready point and publishes its AsyncOperation by scene name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalsaLio;
using UnityEngine;

public class ResMgr : UnitySingleton<ResMgr> {
    public static Dictionary<string, UnityEngine.Object> resDic = new Dictionary<string, UnityEngine.Object>();
    private float progressSize;
    private Dictionary<string, float> progressDic = new Dictionary<string, float>();
    // Key: Scene's name, Value: AsyncOperation
    public Dictionary<string, AsyncOperation> asyncOperationDic = new Dictionary<string, AsyncOperation>();
    
    // 资源预加载
    public void PreLoadResource(string[] resources, Action<float> callback) {
        progressSize = resources.Length;
        // Only this call's resources count toward its progress.
        progressDic.Clear();
        // An empty list reports 1 at once, which also keeps progressSize from being zero when used
        // as a divisor.
        if (resources.Length > 0) {
            for (int i = 0; i < resources.Length; i++) {
                StartCoroutine(PreLoad(resources[i], callback));
            }
        } else {
            callback(1);
        }
    }

    private IEnumerator PreLoad(string resource, Action<float> callback) {
        ResourceRequest req = Resources.LoadAsync(resource);
        
        float currentProgress = 0;
        while(currentProgress < 1){
            // Displayed progress grows by deltaTime times the speed but is clamped to
            // req.progress, so it never runs ahead of the real load; the loop ends only once both
            // reach 1.
            currentProgress = Mathf.Clamp(currentProgress + Time.deltaTime * CONSTANT.PreLoadResourceSpeed, 0, req.progress);
            progressDic[resource] = currentProgress;
            // 缓存预加载的资源，以供使用
            if (currentProgress == 1) {
                resDic[resource] = req.asset;
            }
            // The overall fraction is the sum of all entries divided by the count, e.g. four paths
            // with two at 1 and two at 0.5 give 3 / 4 = 0.75.
            callback(GetTotalProgress() / progressSize);
            yield return null;
        }
    }

    private float GetTotalProgress() {
        float ret = 0;
        foreach (var item in progressDic.Values) {
            ret += item;
        }
        return ret;
    }

    public void AsyncLoadScene(string name) {
        StartCoroutine(AsyncLoadSceneCoroutine(name));
    }

    private IEnumerator AsyncLoadSceneCoroutine(string name) {
        yield return null;
        // 异步加载场景
        AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (name);
        // 禁止将要加载的场景激活
        async.allowSceneActivation = false;

        while(!async.isDone){
            if(async.progress >= .9f) {
                // With activation off, progress halts at 0.9, so from then on the operation is
                // kept under the scene name for other code to activate.
                asyncOperationDic[name] = async;
            }
            yield return null;
        }
    }

    
    public void AsyncLoad(string resPath, System.Action<GameObject> cb) {
        UnityEngine.Object cached;
        // A cache hit calls cb before this method returns; a miss calls it on a later frame.
        if (resDic.TryGetValue(resPath, out cached) && cached != null) {
            cb(Instantiate((GameObject)cached));
            return;
        }

        StartCoroutine(AsyncLoadCoroutine(resPath, cb));
    }

    private IEnumerator AsyncLoadCoroutine(string resPath, System.Action<GameObject> cb) {
        ResourceRequest req = Resources.LoadAsync<GameObject>(resPath);
        while(!req.isDone) {
            yield return null;
        }

        // Resource is ready at this moment
        Debug.Log(req.asset.name);
        cb(Instantiate((GameObject)req.asset));
    }

    public void Load(string resPath, System.Action<GameObject> cb) {
        GameObject obj = Resources.Load<GameObject>(resPath);
        cb(Instantiate(obj));
    }

    public static T Load<T>(string resPath) where T : UnityEngine.Object {
        UnityEngine.Object cached;
        resDic.TryGetValue(resPath, out cached);
        T res = cached as T;
        if (res == null) {
            res = Resources.Load<T>(resPath);
        }
        return res;
    }
}
