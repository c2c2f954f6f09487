/*
 * Keeps the player's audio, subtitle, mirror, help and preview settings. Start loads them from
 * PlayerPrefs and pushes the help and preview state into their singletons. The UI handlers change
 * the fields and the live audio at once, and nothing is written back until SaveValues is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomPlayerSettings : Singleton<CustomPlayerSettings>
{
    /// <summary>
    /// Switches are stored as ints, 1 for on and 0 for off, to match PlayerPrefs.GetInt and SetInt.
    /// </summary>
    public int enableSubtitles;
    public int enableMirror;
    public int isNeedHelp = 1;
    public int isNeedPreview = 1;
    public AudioSource mainSourceSound;
    public AudioSource speechSourceSound;
    public float effectVolume = 1f;
    public float speechVolume = 1f;
    public SoundController soundSceneController;
    public bool isNeedControlSceneEffects = false;

    void Start()
    {
        LoadValues();
    }

    private void LoadValues()
    {
        // Defaults apply when nothing is saved: volumes 0.6, subtitles and mirror off, help and
        // preview on; the effect volume is also applied to the global listener.
        effectVolume = PlayerPrefs.GetFloat("EffectVolume", 0.6f);
        AudioListener.volume = effectVolume;

        speechVolume = PlayerPrefs.GetFloat("SpeechVolume", 0.6f);

        enableSubtitles = PlayerPrefs.GetInt("EnableSubtitles", 0);
        enableMirror = PlayerPrefs.GetInt("EnableMirror", 0);
        isNeedHelp = PlayerPrefs.GetInt("EnableHelp", 1);
        // Each singleton is notified only if it exists, so settings still load without it.
        if(Singleton<HelpController>.Instance)
            Singleton<HelpController>.Instance.SetHelpState(isNeedHelp == 1);

        isNeedPreview = PlayerPrefs.GetInt("EnablePreview", 1);
        if(Singleton<ComponentGetter>.Instance)
            Singleton<ComponentGetter>.Instance.SetPreviewState(isNeedPreview == 1);
    }

    public void SaveValues()
    {
        PlayerPrefs.SetFloat("EffectVolume", effectVolume);
        PlayerPrefs.SetFloat("SpeechVolume", speechVolume);

        PlayerPrefs.SetInt("EnableSubtitles", enableSubtitles);
        PlayerPrefs.SetInt("EnableMirror", enableMirror);
        PlayerPrefs.SetInt("EnableHelp", isNeedHelp);
        PlayerPrefs.SetInt("EnablePreview", isNeedPreview);
        PlayerPrefs.Save();
    }

    public void SetEffectVolume(Slider aSlider)
    {
        effectVolume = aSlider.value;
        if(mainSourceSound)
            mainSourceSound.volume = effectVolume;

        // The global listener volume changes only when scene effects are controlled, the sound
        // controller exists and it is not playing.
        if(isNeedControlSceneEffects && soundSceneController && !soundSceneController.isPlayed)
            AudioListener.volume = effectVolume;
    }

    public void SetSpeechVolume(Slider aSlider)
    {
        speechVolume = aSlider.value;
        if(speechSourceSound)
            speechSourceSound.volume = speechVolume;
    }

    public void SetSubtitlesValue(Toggle aToogle)
    {
        enableSubtitles = aToogle.isOn ? 1 : 0;
    }

    public void SetMirrorValue(Toggle aToogle)
    {
        enableMirror = aToogle.isOn ? 1 : 0;
    }

    public void SetHelpValue(Toggle aToogle)
    {
        isNeedHelp = aToogle.isOn ? 1 : 0;
        if(Singleton<HelpController>.Instance)
            Singleton<HelpController>.Instance.SetHelpState(isNeedHelp == 1);
    }

    public void SetPreview(Toggle aToogle)
    {
        isNeedPreview = aToogle.isOn ? 1 : 0;
        if(Singleton<ComponentGetter>.Instance)
            Singleton<ComponentGetter>.Instance.SetPreviewState(isNeedPreview == 1);
    }
}
