/*
 * Checks the player settings. It covers the defaults and how slider and toggle values reach the
 * audio listener, speech source, help and preview mode. It also checks saving and reloading after
 * an engine reset on the same data folder, and how the speech button ducks the listener to 0.1
 * while speech plays.
 */
using UnityEngine;
using Xunit;

public class SettingsTests : EngineTest
{
    [Fact]
    public void SettingsAreLoadedChangedAndKeptAcrossANewStart()
    {
        SettingsScene.World w = SettingsScene.Build();
        CustomPlayerSettings s = w.settings;
        Assert.Equal(new[] { 0.6f, 0.6f }, new[] { s.effectVolume, s.speechVolume });
        Assert.Equal(new[] { 0, 0, 1, 1 }, new[] { s.enableSubtitles, s.enableMirror, s.isNeedHelp, s.isNeedPreview });
        Assert.Equal(0.6f, AudioListener.volume);
        Assert.Equal(0.6f, w.speechSource.volume);
        Assert.True(w.help.isHelpOn);
        Assert.True(w.getter.previewMode);

        w.help.ShowFirstStep(false);
        // The values go to effect volume 0.3 and speech volume 0.9, then subtitles, mirror, help
        // and preview, in that order.
        SettingsScene.Change(w, new[] { "0.3", "0.9", "1", "1", "0", "0" });
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.Equal(0.3f, s.mainSourceSound.volume);
        Assert.Equal(0.9f, w.speechSource.volume);
        // Turning help off hides the first step at once. Afterwards ShowFirstStep(false) and
        // ShowSecondStep show nothing, while ShowFirstStep(true) still does.
        Assert.False(w.help.firstStep.activeSelf);
        w.help.ShowFirstStep(false);
        w.help.ShowSecondStep();
        Assert.False(w.help.firstStep.activeSelf || w.help.secondStep.activeSelf);
        w.help.ShowFirstStep(true);
        Assert.True(w.help.firstStep.activeSelf);
        Assert.False(w.getter.previewMode);
        // SaveValues stores the values, and Engine.Reset on the same dataPath then acts as a new
        // launch.
        s.SaveValues();

        Engine.Reset(dataPath);
        w = SettingsScene.Build();
        s = w.settings;
        Assert.Equal(new[] { 0.3f, 0.9f }, new[] { s.effectVolume, s.speechVolume });
        Assert.Equal(new[] { 1, 1, 0, 0 }, new[] { s.enableSubtitles, s.enableMirror, s.isNeedHelp, s.isNeedPreview });
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.False(w.help.isHelpOn);
        Assert.False(w.getter.previewMode);
    }

    [Fact]
    public void EffectSliderLeavesTheListenerDuckedWhileSpeechPlays()
    {
        SettingsScene.World w = SettingsScene.Build();
        // While speech plays, the listener stays at 0.1 even after the effect slider moves to 0.8;
        // stopping speech restores the new 0.8.
        w.speechButton.onClick.Invoke();
        SettingsScene.Change(w, new[] { "0.8" });
        Assert.Equal(0.1f, AudioListener.volume);
        w.sound.StopSpeech();
        Assert.Equal(0.8f, AudioListener.volume);
    }

    [Fact]
    public void SpeechPlaysPausesResumesEndsAndPlaysAgain()
    {
        // Build(2f) gives a 2 s clip. Playing 0.5 s, then 1.4 s after resuming, makes 1.9 s and it
        // is still playing; 0.2 s more passes the end. The source ignores listener volume, so
        // ducking does not quiet speech.
        SettingsScene.World w = SettingsScene.Build(2f);
        AudioSource source = w.speechSource;
        Assert.True(source.ignoreListenerVolume);
        Assert.False(w.speechButton.gameObject.activeSelf);

        w.speechButton.onClick.Invoke();
        Assert.True(source.isPlaying);
        Assert.Equal(0.1f, AudioListener.volume);
        Engine.Run(0.5f);

        // A second click pauses the speech, restores the listener to 0.6 and holds the position.
        w.speechButton.onClick.Invoke();
        Assert.False(source.isPlaying);
        Assert.Equal(0.6f, AudioListener.volume);
        float pausedAt = source.time;
        Engine.Run(0.5f);
        Assert.Equal(pausedAt, source.time);

        w.speechButton.onClick.Invoke();
        Assert.True(source.isPlaying);
        Assert.Equal(pausedAt, source.time);
        Assert.Equal(0.1f, AudioListener.volume);
        Engine.Run(1.4f);
        Assert.True(source.isPlaying);
        Engine.Run(0.2f);
        Assert.False(source.isPlaying);
        Assert.False(w.sound.isPlayed);
        Assert.Equal(0.6f, AudioListener.volume);

        // Once the clip has ended, isPlayed is false, so a click starts again from 0.
        w.speechButton.onClick.Invoke();
        Assert.True(source.isPlaying);
        Assert.Equal(0f, source.time);
        Assert.Equal(0.1f, AudioListener.volume);
        Engine.Run(0.5f);
        w.sound.StopSpeech();
        Assert.False(source.isPlaying);
        Assert.Equal(0.6f, AudioListener.volume);

        // After StopSpeech, a click also starts from the beginning rather than resuming.
        w.speechButton.onClick.Invoke();
        Assert.Equal(0f, source.time);
    }
}
