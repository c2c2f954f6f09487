/*
 * Checks small UI and device components, each built alone through UiScene or a bare GameObject and
 * driven by Engine.Step, Engine.Run and Engine.Pause. Covered are the scale open effect and its
 * interruption, per-line letter spacing, scroll-list rewinding and scene-dependent button sprites,
 * the random animation runner, three one-call helpers, the FPS label, the AR camera's focus set-up
 * and the free-disk-space query. Assertions read the resulting transforms, labels and recorded
 * calls.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Vuforia;
using Xunit;

public class UiTests : EngineTest
{
    /// <summary>
    /// Reads only the x scale; the last assertion of the effect test checks all three axes.
    /// </summary>
    static float X(OpenEffect_Scale fx) { return fx.transform.localScale.x; }

    [Fact]
    public void OpenEffectScalesByItsEaseAndAnInterruptionRunsBackFromTheCurrentScale()
    {
        OpenEffect_Scale fx = UiScene.BuildWindow(0.2f);
        fx.OpenUIObject();
        Assert.True(fx.asToOpen.isPlaying);
        Engine.Step(0.15f);
        // The 0.15 s step is half the open run, so the scale lies on the 0.2 to 1 range at the
        // OutBack value for half time, about 1.0702, past 1.
        float mid = 0.2f + 0.8f * 1.0876975f; // OutBack at half time
        Assert.Equal(mid, X(fx), 4);

        // Closing mid-way starts from the current scale: InQuad covers a quarter of the way to 0
        // at half time, so about 1.0702 falls to about 0.8026.
        fx.CloseUIObject();
        Engine.Step(0.1f);
        Assert.Equal(mid * 0.75f, X(fx), 4); // InQuad at half time
        // A further second finishes the close at exactly zero on every axis.
        Engine.Run(1f, 0.05f);
        Assert.Equal(0f, X(fx));
        Assert.Equal(Vector3.zero, fx.transform.localScale);
    }

    [Fact]
    public void LetterSpacingMovesEachCharacterByAlignmentLineByLine()
    {
        // Per-line character offsets joined with '|': left keeps each line's first character at 0
        // and moves the next by 2 each, center shifts the line back by half its spread, right by
        // all of it so the last character stays at 0.
        var expected = new[] { "0 2|0 2 4", "-1 1|-2 0 2", "-2 0|-4 -2 0" };
        var anchors = new[] { TextAnchor.UpperLeft, TextAnchor.LowerCenter, TextAnchor.MiddleRight };
        for (int i = 0; i < 3; i++)
        {
            Text t = UiScene.BuildText("AB\nCDE", anchors[i], 10f);
            Assert.Equal(expected[i], string.Join("|", UiScene.Offsets(t).Select(l => string.Join(" ", l))));
        }
    }

    [Fact]
    public void ScrollListRewindsOnEachEnableAndButtonsTurnWomanOnlyInTheWomenScene()
    {
        var pages = new GameObject("Pages");
        HorizontalScrollSnap snap = pages.AddComponent<HorizontalScrollSnap>();
        pages.AddComponent<RewindPagedScrollList>();
        // Jumping to page 3 and toggling the object twice shows the rewind to page 0 happens on
        // every enable, not only the first.
        for (int i = 0; i < 2; i++)
        {
            snap.GoToScreen(3);
            pages.SetActive(false);
            pages.SetActive(true);
            Assert.Equal(0, snap.CurrentPage);
        }

        // Button sprites depend only on the scene name given: the Women scene gets woman_bg, the
        // other man_bg.
        Assert.All(UiScene.BuildButtons("mb_coloring_Vol1"), b => Assert.Equal("man_bg", b.sprite.name));
        Assert.All(UiScene.BuildButtons("mb_coloring_Vol1Women"), b => Assert.Equal("woman_bg", b.sprite.name));
    }

    [Fact]
    public void AnimationRunnerFiresARandomTriggerAfterOneOrTwoSecondsOnlyFromIdle()
    {
        // A fixed seed makes the random trigger and delay choices repeatable.
        UnityEngine.Random.InitState(1);
        var delays = Enumerable.Range(0, 12).Select(_ =>
        {
            // Twelve runs rounded to whole seconds must yield both 1 and 2 and nothing else, each
            // ending in one of the three triggers.
            var (delay, state) = UiScene.RunOnce(UiScene.BuildRunner());
            Assert.Contains(state, new[] { "Jump", "Wave", "Spin" });
            return (int)System.Math.Round(delay);
        }).Distinct().OrderBy(d => d);
        Assert.Equal(new[] { 1, 2 }, delays);

        // Once a trigger has fired the runner is no longer idle, so another RunAnimation plus
        // three seconds must leave the state unchanged and raise no exception.
        AnimationRunner busy = UiScene.BuildRunner();
        string first = UiScene.RunOnce(busy).state;
        busy.RunAnimation();
        Engine.Run(3f, 0.05f);
        Assert.Equal(first, UiScene.State(busy));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DisablerClickPlayerAndLevelLoaderDoTheirOneThing()
    {
        var go = new GameObject("Thing");
        Animator animator = go.AddComponent<Animator>();
        AudioSource source = go.AddComponent<AudioSource>();
        var disabler = go.AddComponent<AnimatorDisabler>();
        var player = go.AddComponent<ButtonClickPlayer>();
        player.clickSound = AudioClip.Create("click", 0.1f);
        Engine.Step();
        disabler.DisableAnimator();
        player.PlayClickSound();
        player.PlayClickSound();
        go.AddComponent<LevelLoader>().LoadMainMenu();

        Assert.False(animator.enabled);
        // Both clicks are played as one-shots on the object's AudioSource, which is left not
        // playing.
        Assert.Equal(new[] { player.clickSound, player.clickSound }, source.playedOneShots);
        Assert.False(source.isPlaying);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void FpsDisplayAveragesTheLast60RealFrameTimes()
    {
        new GameObject("FPS").AddComponent<FPSDisplay>();
        Engine.Run(30 * 0.02f, 0.02f);
        // The label is zero-padded to three digits.
        Assert.Equal("002 fps", GUI.labels.Single().text);
        // Halving the time scale checks that the readout uses real frame time: 0.02 s real frames
        // read as 50 fps, drawn red at a tenth of the screen height.
        Time.timeScale = 0.5f;
        Engine.Run(30 * 0.01f, 0.02f);
        GUI.DrawnLabel label = GUI.labels.Single();
        Assert.Equal("050 fps", label.text);
        Assert.Equal(Screen.height / 10, label.style.fontSize);
        Assert.Equal(Color.red, label.style.normal.textColor);
    }

    [Fact]
    public void WebCamSetsContinuousFocusOnTheFirstFrameAndAfterAResume()
    {
        var webcam = new GameObject("ARCamera").AddComponent<WebCamSetUP>();
        var format = Vuforia.Image.PIXEL_FORMAT.UNKNOWN_FORMAT;
        // GetFormat reports false until the first frame has run, then grayscale, with continuous
        // autofocus already set.
        Assert.False(webcam.GetFormat(ref format));
        Engine.Step();
        Assert.True(webcam.GetFormat(ref format));
        Assert.Equal(Vuforia.Image.PIXEL_FORMAT.GRAYSCALE, format);
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);

        // Pausing, switching focus and resuming makes GetFormat false again until the next frame,
        // which restores continuous autofocus.
        Engine.Pause(true);
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_NORMAL);
        Engine.Pause(false);
        Assert.False(webcam.GetFormat(ref format));
        Engine.Step();
        Assert.True(webcam.GetFormat(ref format));
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);
    }

    [Fact]
    public void DiskSpaceGivesTheFreeBytesOfTheDataFolder()
    {
        long expected = new DriveInfo(dataPath).AvailableFreeSpace;
        // Free space can change between the two reads, so 64 MiB (67,108,864 bytes) either side is
        // allowed.
        Assert.InRange(DiskSpace.GetFreeDeviceSpace, expected - (64 << 20), expected + (64 << 20));
    }
}
