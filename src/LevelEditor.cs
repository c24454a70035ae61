using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level editor tool panel. EnableEditor must be set before the controllers are created, since
/// MainController registers the editor messages only when it is on.
/// </summary>
public class LevelEditor : View<LevelEditor>
{
    public static bool EnableEditor;

    protected override void Init()
    {
        AddButton("Button hide", "HIDE_QIZI");
        AddButton("Button show", "SHOW_QIZI");
        AddButton("Button step back", "STEP_BACK");
        AddButton("Button save", "SAVE_DATA");
    }

    private void AddButton(string path, string message)
    {
        mRootGO.transform.Find(path).GetComponent<Button>().onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            SendMessage(message);
        });
    }
}
