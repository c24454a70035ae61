/*
 * Persistent UI singleton with a fading toast and a yes/cancel dialog; the toast parts are found
 * under the "Image Toast" child in Start, while the dialog and its buttons come from serialized
 * fields.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class UIMgr : UnitySingleton<UIMgr> {
    public GameObject toast;
    public Text toastText;
    public GameObject dialog;
    public Text dialogText;
    public Button yesBtn;
    public Button cancelBtn;

    // Start is called before the first frame update
    void Start() {
        toast = transform.Find("Image Toast").gameObject;
        toastText = toast.GetComponentInChildren<Text>();
    }

    // Update is called once per frame
    void Update() {
        
    }

    public void ShowToast(string text) {
        toastText.text = text;

        toastText.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        toast.SetActive(true);
        // Alpha is reset to 1 before each fade because the previous CrossFadeAlpha left both at 0;
        // both then fade out over 3 seconds, and the toast itself stays active.
        toast.GetComponent<CanvasRenderer>().SetAlpha(1);
        toastText.GetComponent<CanvasRenderer>().SetAlpha(1);

        toast.GetComponent<Image>().CrossFadeAlpha(0, 3, false);
        toastText.GetComponent<Text>().CrossFadeAlpha(0, 3, false);
    }

    public void ShowDialog(string text, System.Action yesCallback, System.Action cancelCallback) {
        Text txt = dialog.GetComponentInChildren<Text>(true);
        
        txt.text = text;
        dialog.SetActive(true);

        // Clearing listeners stops callbacks from earlier dialogs running on this click.
        yesBtn.onClick.RemoveAllListeners();
        yesBtn.onClick.AddListener(() => {
            yesCallback?.Invoke();
            dialog.SetActive(false);
        });

        cancelBtn.onClick.RemoveAllListeners();
        cancelBtn.onClick.AddListener(() => {
            cancelCallback?.Invoke();
            dialog.SetActive(false);
        });
    }
}
