/*
 * The settings popup has a close button and three toggles. The BGM and sound toggles start from
 * AudioManager's current flags, and each change passes the toggle's new value to the matching
 * AudioManager call. The tip toggle only plays the click sound.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class SettingView : View<SettingView>
{
    private Button closeBtn;
    private Toggle bgmTog;
    private Toggle soundTog;
    private Toggle tipTog;

    protected override void Init()
    {
        closeBtn = mRootGO.transform.Find("Button close").GetComponent<Button>();
        bgmTog = mRootGO.transform.Find("Panel toggle/Toggle bgm").GetComponent<Toggle>();
        soundTog = mRootGO.transform.Find("Panel toggle/Toggle sound").GetComponent<Toggle>();
        tipTog = mRootGO.transform.Find("Panel toggle/Toggle tip").GetComponent<Toggle>();
        // The initial states are set before any listener is added, so this does not play a click
        // or call the mute methods.
        bgmTog.isOn = UnitySingleton<AudioManager>.Instance.isTurnOnBGM;
        soundTog.isOn = UnitySingleton<AudioManager>.Instance.isTurnOnSound;

        closeBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            Hide();
        });
        bgmTog.onValueChanged.AddListener((value) =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            UnitySingleton<AudioManager>.Instance.MuteBGM(value);
        });
        soundTog.onValueChanged.AddListener((value) =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            UnitySingleton<AudioManager>.Instance.MuteSound(value);
        });
        tipTog.onValueChanged.AddListener((value) =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
        });
    }
}
