/*
 * Shows a temporary toast prefab under the "Canvas top" object and destroys it through a DOTween
 * delayed call; the text overload loads through ResMgr's cache first and lasts 2 seconds.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public static class Toast {
    public static void Show(string resPath, float duration) {
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(resPath));
        // 移到totast节点
        go.transform.SetParent(GameObject.Find("Canvas top").transform, false);

        DOVirtual.DelayedCall(duration, () => GameObject.Destroy(go));
    }

    public static void Show(string str) {
        GameObject go = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/Toast/Image toast"));
        // 移到totast节点
        go.transform.SetParent(GameObject.Find("Canvas top").transform, false);

        go.GetComponentInChildren<Text>().text = str;

        DOVirtual.DelayedCall(2f, () => GameObject.Destroy(go));
    }
}
