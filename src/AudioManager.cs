using RalsaLio;
using UnityEngine;

/// <summary>
/// Plays background music and sound effects through two AudioSources on the singleton's object.
/// The on/off choices are kept in PlayerPrefs ("isTurnOnBGM", "isTurnOnSound"; 1 = on) and are
/// on by default.
/// </summary>
public class AudioManager : UnitySingleton<AudioManager>
{
    public bool isTurnOnBGM;
    public bool isTurnOnSound;

    private AudioSource bgmSource;
    private AudioSource soundSource;

    public override void Awake()
    {
        base.Awake();
        isTurnOnBGM = PlayerPrefs.GetInt("isTurnOnBGM", 1) == 1;
        isTurnOnSound = PlayerPrefs.GetInt("isTurnOnSound", 1) == 1;
        bgmSource = gameObject.AddComponent<AudioSource>();
        soundSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Plays the clip at the Resources path once; does nothing while sound is off or the clip is
    /// missing.
    /// </summary>
    public void PlaySound(string path)
    {
        if (!isTurnOnSound)
            return;
        soundSource.PlayOneShot(Resources.Load<AudioClip>(path));
    }

    /// <summary>
    /// Replaces the looping music. It still plays while BGM is off, only muted, so turning BGM
    /// on again resumes it.
    /// </summary>
    public void PlayBGM(string path)
    {
        bgmSource.clip = Resources.Load<AudioClip>(path);
        bgmSource.loop = true;
        bgmSource.mute = !isTurnOnBGM;
        bgmSource.Play();
    }

    /// <summary>
    /// isOn is the toggle's state: true turns the music on.
    /// </summary>
    public void MuteBGM(bool isOn)
    {
        isTurnOnBGM = isOn;
        bgmSource.mute = !isOn;
        PlayerPrefs.SetInt("isTurnOnBGM", isOn ? 1 : 0);
    }

    /// <summary>
    /// isOn is the toggle's state: true turns sound effects on.
    /// </summary>
    public void MuteSound(bool isOn)
    {
        isTurnOnSound = isOn;
        PlayerPrefs.SetInt("isTurnOnSound", isOn ? 1 : 0);
    }
}
