using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class UIHouse : MonoBehaviour {
    public Image progressImg;

    // Start is called before the first frame update
    void Start() {
        Init();
    }

    // Update is called once per frame
    void Update() {
        
    }

    private void Init() {
        // Preloading starts first. The progress callback drives the bar and moves on to level
        // selection.
        ResMgr.Instance.PreLoadResource(PRE_LOAD_RESOURCE.resource, ShowProgress);
        Singleton<AdsMgr>.Instance.Init();
    }

    private void ShowProgress(float progress) {
        progressImg.fillAmount = progress;
        // Only an exact 1 triggers the scene change. With an empty resource list that happens on
        // the first call.
        if (progressImg.fillAmount == 1f) {
            Singleton<MessageManager>.Instance.SendMessage("ENTER_LEVEL_CHOOSE_SCENE", new object[0]);
        }
    }
}
