/*
 * Builds a settings scene in code: a HelpController with two hidden hints, a ComponentGetter, and
 * CustomPlayerSettings wired to music and speech AudioSources. It also adds a SoundController
 * whose button plays a generated speech clip, plus sliders and toggles for each setting. After the
 * first frame, the controls take the loaded values and only then receive their listeners. Run
 * prints the loaded settings and, if arguments are given, applies them through Change, saves and
 * prints again. It then clicks the speech button through play, pause, resume, play again and stop,
 * stepping frames at 60 per second and logging the speech source.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player settings and scene speech: `settings [effect speech subtitles mirror help preview]`.
/// </summary>
public static class SettingsScene
{
    public class World
    {
        public CustomPlayerSettings settings;
        public HelpController help;
        public ComponentGetter getter;
        public SoundController sound;
        public AudioSource speechSource;
        public Button speechButton;
        public Slider effectSlider, speechSlider;
        public Toggle subtitlesToggle, mirrorToggle, helpToggle, previewToggle;
    }

    /// <summary>Builds the scene with a speech clip of that length and runs its first frame.</summary>
    public static World Build(float speechSeconds = 2f)
    {
        World w = new World();
        w.help = new GameObject("HelpController").AddComponent<HelpController>();
        w.help.firstStep = new GameObject("HintFirstStep");
        w.help.secondStep = new GameObject("HintSecondStep");
        w.help.firstStep.SetActive(false);
        w.help.secondStep.SetActive(false);
        w.getter = new GameObject("ComponentGetter").AddComponent<ComponentGetter>();

        w.settings = new GameObject("CustomPlayerSettings").AddComponent<CustomPlayerSettings>();
        GameObject soundObject = new GameObject("SoundController");
        w.speechSource = soundObject.AddComponent<AudioSource>();
        w.sound = soundObject.AddComponent<SoundController>();
        w.sound.speechSound = AudioClip.Create("speech", speechSeconds);
        w.speechButton = new GameObject("SpeechButton").AddComponent<Button>();
        w.sound.speechButton = w.speechButton.gameObject;
        // Click invokes exactly this listener, so every click in Run goes to PlaySpeech.
        w.speechButton.onClick.AddListener(w.sound.PlaySpeech);

        w.settings.mainSourceSound = new GameObject("Music").AddComponent<AudioSource>();
        w.settings.speechSourceSound = w.speechSource;
        w.settings.soundSceneController = w.sound;
        w.settings.isNeedControlSceneEffects = true;

        w.effectSlider = new GameObject("EffectSlider").AddComponent<Slider>();
        w.speechSlider = new GameObject("SpeechSlider").AddComponent<Slider>();
        w.subtitlesToggle = new GameObject("SubtitlesToggle").AddComponent<Toggle>();
        w.mirrorToggle = new GameObject("MirrorToggle").AddComponent<Toggle>();
        w.helpToggle = new GameObject("HelpToggle").AddComponent<Toggle>();
        w.previewToggle = new GameObject("PreviewToggle").AddComponent<Toggle>();

        // The settings are read after this first frame, so the controls show whatever the frame
        // left in CustomPlayerSettings.
        Engine.Step();

        // The settings panel shows the loaded values, then its controls call the handlers.
        CustomPlayerSettings s = w.settings;
        // These assignments happen before any listener is added, so showing the loaded values
        // calls none of the setters.
        w.effectSlider.value = s.effectVolume;
        w.speechSlider.value = s.speechVolume;
        w.subtitlesToggle.isOn = s.enableSubtitles == 1;
        w.mirrorToggle.isOn = s.enableMirror == 1;
        w.helpToggle.isOn = s.isNeedHelp == 1;
        w.previewToggle.isOn = s.isNeedPreview == 1;
        // Each listener ignores the new value and passes the control itself to the setter.
        w.effectSlider.onValueChanged.AddListener(v => s.SetEffectVolume(w.effectSlider));
        w.speechSlider.onValueChanged.AddListener(v => s.SetSpeechVolume(w.speechSlider));
        w.subtitlesToggle.onValueChanged.AddListener(v => s.SetSubtitlesValue(w.subtitlesToggle));
        w.mirrorToggle.onValueChanged.AddListener(v => s.SetMirrorValue(w.mirrorToggle));
        w.helpToggle.onValueChanged.AddListener(v => s.SetHelpValue(w.helpToggle));
        w.previewToggle.onValueChanged.AddListener(v => s.SetPreview(w.previewToggle));
        return w;
    }

    /// <summary>Moves the controls as the player would; each given value in the order of the command line.</summary>
    public static void Change(World w, string[] values)
    {
        // Argument 0 sets the effect slider and argument 1 the speech slider. Arguments 2–5 set
        // the subtitles, mirror, help and preview toggles, and anything after that is ignored. A
        // toggle goes on only for "1" or "true"; any other text turns it off. For example, `0.3 1
        // 0 1` sets effect 0.3, speech 1, subtitles off and mirror on, and leaves help and preview
        // as loaded.
        Toggle[] toggles = { w.subtitlesToggle, w.mirrorToggle, w.helpToggle, w.previewToggle };
        for (int i = 0; i < values.Length && i < 6; i++)
        {
            // The sliders' text must be a number with a dot, or float.Parse throws.
            if (i == 0) w.effectSlider.value = float.Parse(values[i], CultureInfo.InvariantCulture);
            else if (i == 1) w.speechSlider.value = float.Parse(values[i], CultureInfo.InvariantCulture);
            else toggles[i - 2].isOn = values[i] == "1" || values[i] == "true";
        }
    }

    public static void Run(string[] args)
    {
        World w = Build();
        w.help.ShowFirstStep(false);
        Print("loaded", w);
        if (args.Length > 0)
        {
            Change(w, args);
            w.help.ShowFirstStep(false);
            // Saving happens only after Change, so a run without arguments never writes settings.
            w.settings.SaveValues();
            Print("changed and saved", w);
        }

        Console.WriteLine();
        Console.WriteLine("speech clip '" + w.sound.speechSound.name + "' " + F(w.sound.speechSound.length)
            + " s, speech source volume=" + F(w.speechSource.volume) + " ignoreListenerVolume=" + w.speechSource.ignoreListenerVolume);
        Click(w, "play");
        Frames(w, 0.5f);
        Click(w, "pause");
        Frames(w, 0.5f);
        Click(w, "resume");
        // Stepping for the full clip length gives playback time to reach the end. Frames stops
        // early once it does.
        Frames(w, w.sound.speechSound.length);
        Click(w, "play again");
        Frames(w, 0.5f);
        w.sound.StopSpeech();
        State(w, "stop");
        Frames(w, 0.25f);
    }

    static void Print(string title, World w)
    {
        CustomPlayerSettings s = w.settings;
        Console.WriteLine(title + ": effect=" + F(s.effectVolume) + " speech=" + F(s.speechVolume)
            + " subtitles=" + s.enableSubtitles + " mirror=" + s.enableMirror + " help=" + s.isNeedHelp + " preview=" + s.isNeedPreview);
        Console.WriteLine("  AudioListener.volume=" + F(AudioListener.volume) + " | HelpController.isHelpOn=" + w.help.isHelpOn
            + " first hint shown=" + w.help.firstStep.activeSelf + " | ComponentGetter.previewMode=" + w.getter.previewMode);
    }

    static void Click(World w, string what)
    {
        w.speechButton.onClick.Invoke();
        State(w, "click -> " + what);
    }

    static void Frames(World w, float seconds)
    {
        // Assumes 60 frames per second: 0.25 s gives 15 frames, 0.5 s gives 30 and the default 2 s
        // clip gives 120.
        int frames = (int)Math.Round(seconds * 60f);
        for (int i = 1; i <= frames; i++)
        {
            bool wasPlayed = w.sound.isPlayed;
            Engine.Step();
            // isPlayed going from true to false within one step counts as the end. That case is
            // printed once, and the remaining frames are skipped.
            if (wasPlayed && !w.sound.isPlayed)
            {
                State(w, "end");
                return;
            }
            // Outside that end case, the state is printed every 15th frame, which is a quarter of
            // a second.
            if (i % 15 == 0) State(w, "");
        }
    }

    static void State(World w, string what)
    {
        // PadLeft(3) and PadRight(20) keep the frame number and label columns aligned across
        // lines.
        Console.WriteLine("t=" + F(Time.time) + " frame " + Time.frameCount.ToString().PadLeft(3) + " " + what.PadRight(20) + " isPlaying=" + w.speechSource.isPlaying
            + " at " + F(w.speechSource.time) + " s, AudioListener.volume=" + F(AudioListener.volume));
    }

    static string F(float v)
    {
        // Always two decimals with a dot: 0.5 prints "0.50".
        return v.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
