/*
 * Settings panel shown over the game. It finds its buttons and toggles by child path, then
 * forwards clicks either to the audio singleton or to the controller as messages. Restart sends
 * TRY_AGAIN, which MainController answers by re-entering the level or, on low energy, by hiding
 * this panel.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseView : View<PauseView>
{
    private Button closeBtn; 
    private Button restartBtn;
    private Button exitBtn;

    private Toggle bgmTog;
    private Toggle soundTog;
    private Toggle tipTog;
    
    protected override void Init()
    {

        closeBtn = mRootGO.transform.Find("Button close").GetComponent<Button>();
        restartBtn = mRootGO.transform.Find("Button restart").GetComponent<Button>();
        exitBtn = mRootGO.transform.Find("Button exit").GetComponent<Button>();

        bgmTog = mRootGO.transform.Find("Panel toggle/Toggle bgm").GetComponent<Toggle>();
        soundTog = mRootGO.transform.Find("Panel toggle/Toggle sound").GetComponent<Toggle>();
        tipTog = mRootGO.transform.Find("Panel toggle/Toggle tip").GetComponent<Toggle>();

        // Toggle states are set before any listener is added, so copying the stored audio settings
        // does not trigger a click sound or a mute call.
        bgmTog.isOn = UnitySingleton<AudioManager>.Instance.isTurnOnBGM;
        soundTog.isOn = UnitySingleton<AudioManager>.Instance.isTurnOnSound;


        closeBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            Hide();
        });
        restartBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            // No energy check here; the controller's TRY_AGAIN handler does it.
            SendMessage("TRY_AGAIN");
        });
        exitBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            SendMessage("ENTER_LEVEL_CHOOSE_SCENE");
        });

        bgmTog.onValueChanged.AddListener((bool value) =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            // The toggle's new isOn value is passed unchanged, matching the way isOn was seeded
            // from isTurnOnBGM.
            UnitySingleton<AudioManager>.Instance.MuteBGM(value);
        });
        soundTog.onValueChanged.AddListener((bool value) =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            UnitySingleton<AudioManager>.Instance.MuteSound(value);
        });
        tipTog.onValueChanged.AddListener((bool value) =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
        });
    }
}
