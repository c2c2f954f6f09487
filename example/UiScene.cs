/*
 * Runs a series of UI components through stepped frames and prints what each one produces: scale
 * tweens, per-character text offsets, settings, page and sprite state, animation triggers, click
 * sounds, the frame-rate label, webcam format and focus, and free disk space. Builder methods
 * create GameObjects and set their fields before the frames in which the components start. Readers
 * such as Offsets, State and Tween step or inspect those objects afterwards. Run takes an optional
 * letter spacing (default 10) and FPS frame time (default 0.02 s).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Vuforia;
using Image = UnityEngine.UI.Image;

/// <summary>
/// UI effects and small behaviours, one after another, each printing its result. `ui [spacing] [frame time]`.
/// </summary>
public static class UiScene
{
    /// <summary>
    /// Frame length in seconds for the tween, animation, button and webcam steps; the FPS section
    /// steps by the frameTime argument instead.
    /// </summary>
    public const float Dt = 0.05f;

    /// <summary>A window at the given scale that opens to 1 (OutBack, 0.3 s, with a sound) and closes to 0 (InQuad, 0.2 s).</summary>
    public static OpenEffect_Scale BuildWindow(float scale)
    {
        var go = new GameObject("Window");
        go.AddComponent<RectTransform>();
        // Run passes 0 here, so the first open tweens from a closed window up to 1.
        go.transform.localScale = Vector3.one * scale;
        var fx = go.AddComponent<OpenEffect_Scale>();
        // The source and clip are set here so Run can print asToOpen.isPlaying right after
        // opening.
        fx.asToOpen = go.AddComponent<AudioSource>();
        fx.asToOpen.clip = AudioClip.Create("open", 0.5f);
        fx.scaleOpenValue = 1f; fx.openDuration = 0.3f; fx.openEase = Ease.OutBack;
        fx.scaleCloseValue = 0f; fx.closeDuration = 0.2f; fx.closeEase = Ease.InQuad;
        return fx;
    }

    public static Text BuildText(string text, TextAnchor alignment, float spacing)
    {
        var go = new GameObject("Label");
        go.AddComponent<RectTransform>();
        Text t = go.AddComponent<Text>();
        t.text = text; t.fontSize = 20; t.alignment = alignment;
        // LetterSpacing sits on the same object as the Text, which lets Offsets toggle it and
        // compare the two meshes.
        go.AddComponent<LetterSpacing>().spacing = spacing;
        return t;
    }

    /// <summary>Per line, the x offset each character's six vertices got from the text's effects (NaN if they differ).</summary>
    public static List<float[]> Offsets(Text text)
    {
        // The mesh is built twice, with the spacing effect off and then on, and x positions are
        // subtracted vertex by vertex; re-enabling it between the builds leaves the text as it was
        // found.
        LetterSpacing fx = text.GetComponent<LetterSpacing>();
        fx.enabled = false;
        List<UIVertex> plain = VertexHelper.TextMesh(text);
        fx.enabled = true;
        List<UIVertex> moved = VertexHelper.TextMesh(text);
        var lines = new List<float[]>();
        int glyph = 0;
        foreach (string line in text.text.Split('\n'))
        {
            var offsets = new float[line.Length];
            for (int c = 0; c < line.Length; c++, glyph++)
            {
                // The mesh is read as six vertices per character, so glyph*6 starts a character's
                // block; glyph 3 covers vertices 18 to 23.
                var d = Enumerable.Range(glyph * 6, 6).Select(i => moved[i].position.x - plain[i].position.x).ToArray();
                // One offset is kept only when all six vertices moved by the same x within 1e-4; a
                // character whose vertices moved apart shows NaN.
                offsets[c] = d.All(v => Mathf.Abs(v - d[0]) < 1e-4f) ? d[0] : float.NaN;
            }
            lines.Add(offsets);
            // The extra step gives the newline its own six-vertex slot, since Split drops it from
            // the line strings; in "AB\nCDE", A and B are glyphs 0 and 1, the newline is 2 and C
            // starts at 3.
            glyph++;
        }
        return lines;
    }

    static Sprite NamedSprite(string name)
    {
        // The given name goes on the 1x1 texture so the man and woman backgrounds can be told
        // apart in the printout.
        return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
    }

    /// <summary>Two buttons with the man background and a switcher, started in the given scene.</summary>
    public static Image[] BuildButtons(string scene)
    {
        // The scene is loaded before the switcher's first frame, so its start-up runs with this
        // scene active.
        SceneManager.LoadScene(scene);
        var go = new GameObject("Buttons");
        var sw = go.AddComponent<ManWomanButtonSwitcher>();
        sw.womanBackground = NamedSprite("woman_bg");
        sw.bgButtonsImages = new Image[2];
        for (int i = 0; i < 2; i++)
        {
            var b = new GameObject("Button" + i);
            b.transform.SetParent(go.transform);
            sw.bgButtonsImages[i] = b.AddComponent<Image>();
            sw.bgButtonsImages[i].sprite = NamedSprite("man_bg");
        }
        // One frame lets the switcher's start-up run before the button sprites are read back.
        Engine.Step();
        return sw.bgButtonsImages;
    }

    public static AnimationRunner BuildRunner()
    {
        var go = new GameObject("Character");
        var runner = go.AddComponent<AnimationRunner>();
        runner.animator = go.AddComponent<Animator>();
        runner.toogleNames = new[] { "Jump", "Wave", "Spin" };
        return runner;
    }

    /// <summary>The name of the runner's animator state among its triggers, or "Idle".</summary>
    public static string State(AnimationRunner r)
    {
        AnimatorStateInfo s = r.animator.GetCurrentAnimatorStateInfo(0);
        // FirstOrDefault hands each trigger name to s.IsName and returns the first match; with no
        // match the state is "Idle" if it has that name, else "?".
        return r.toogleNames.FirstOrDefault(s.IsName) ?? (s.IsName("Idle") ? "Idle" : "?");
    }

    /// <summary>Runs RunAnimation and frames until its invoke has run and the animator moved; returns the delay and state.</summary>
    public static (float delay, string state) RunOnce(AnimationRunner r)
    {
        // The loop steps whole Dt frames while the invoke is pending, so the delay is a multiple
        // of 0.05 s; an invoke due after 0.12 s ends the loop on the third frame and reports 0.15.
        float t0 = Time.time;
        r.RunAnimation();
        while (r.IsInvoking("StartRandomAnimation")) Engine.Step(Dt);
        float delay = Time.time - t0;
        // One more frame lets the animator act on the trigger before its state is read.
        Engine.Step(Dt);
        return (delay, State(r));
    }

    static void Tween(OpenEffect_Scale fx, int frames)
    {
        // The Select runs lazily inside string.Join, so each frame is stepped just before its
        // scale is formatted, giving one line of localScale.x values.
        Console.WriteLine("    " + string.Join(" ", Enumerable.Range(0, frames).Select(_ =>
        {
            Engine.Step(Dt);
            return fx.transform.localScale.x.ToString("0.000");
        })));
    }

    public static void Run(string[] args)
    {
        // Invariant culture makes "0.5" parse the same in every locale.
        float spacing = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 10f;
        float frameTime = args.Length > 1 ? float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : 0.02f;

        Console.WriteLine("OpenEffect_Scale (frames of " + Dt + " s), scale x:");
        OpenEffect_Scale fx = BuildWindow(0f);
        // One frame before opening lets the effect's start-up run first.
        Engine.Step(Dt);
        fx.OpenUIObject();
        Console.WriteLine("  open from 0 (sound playing: " + fx.asToOpen.isPlaying + "):");
        Tween(fx, 7);
        // Seven 0.05 s frames cover 0.35 s, more than the 0.3 s open, so the close starts after
        // the open has had its full time.
        fx.CloseUIObject();
        Console.WriteLine("  close, interrupted after 2 frames by an open:");
        Tween(fx, 2);
        // Opening after two frames, 0.1 s into the 0.2 s close, shows how an open takes over a
        // close that is still running.
        fx.OpenUIObject();
        Tween(fx, 7);
        Console.WriteLine("  open from 0, interrupted after 2 frames by a close:");
        // The scale is reset by hand so that the second interrupted case also starts from a closed
        // window.
        fx.transform.localScale = Vector3.zero;
        fx.OpenUIObject();
        Tween(fx, 2);
        fx.CloseUIObject();
        Tween(fx, 5);

        Console.WriteLine("LetterSpacing " + spacing + ", fontSize 20, x offsets per character:");
        foreach (TextAnchor a in new[] { TextAnchor.MiddleLeft, TextAnchor.MiddleCenter, TextAnchor.MiddleRight })
        {
            // Two lines of different length show how each alignment changes the per-character
            // shift.
            Text t = BuildText("AB\nCDE", a, spacing);
            // The format prints a plus sign on positive offsets, a minus on negative ones and a
            // bare 0 for zero.
            Console.WriteLine("  " + a.ToString().PadRight(14) + string.Join(" | ", Offsets(t).Select(l => string.Join(" ", l.Select(v => v.ToString("+0.##;-0.##;0"))))));
        }

        var acc = new GameObject("Accordion").AddComponent<Accordion>();
        Console.Write("Accordion: " + acc.transition + " " + acc.transitionDuration + " s");
        acc.transition = Accordion.Transition.Tween;
        acc.transitionDuration = 0.5f;
        Console.WriteLine(", set: " + acc.transition + " " + acc.transitionDuration + " s");

        var pages = new GameObject("Pages");
        HorizontalScrollSnap snap = pages.AddComponent<HorizontalScrollSnap>();
        pages.AddComponent<RewindPagedScrollList>();
        // Moving to page 2 and then disabling and enabling the object shows which page it is on
        // after re-enabling.
        snap.GoToScreen(2);
        Console.Write("RewindPagedScrollList: page " + snap.CurrentPage);
        pages.SetActive(false);
        pages.SetActive(true);
        Console.WriteLine(", disabled and enabled again: page " + snap.CurrentPage);

        foreach (string scene in new[] { "mb_coloring_Vol1", "mb_coloring_Vol1Women" })
            Console.WriteLine("ManWomanButtonSwitcher in " + scene + ": " + string.Join(", ", BuildButtons(scene).Select(i => i.sprite.name)));

        // A fixed seed makes the random choices and delays repeat from run to run.
        UnityEngine.Random.InitState(7);
        Console.Write("AnimationRunner (frames of " + Dt + " s):");
        for (int i = 0; i < 4; i++)
        {
            // Each run gets a new runner, so no earlier invoke or state carries over.
            var (delay, state) = RunOnce(BuildRunner());
            Console.Write(string.Format(" fired after {0:0.00} s -> {1};", delay, state));
        }
        AnimationRunner busy = BuildRunner();
        string first = RunOnce(busy).state;
        // The second RunAnimation comes while the first chosen state is still current; after 3 s
        // of frames, the state shows what it did.
        busy.RunAnimation();
        Engine.Run(3f, Dt);
        Console.WriteLine("\n  run again while in " + first + ": still " + State(busy) + " after 3 s");

        var thing = new GameObject("Button");
        Animator animator = thing.AddComponent<Animator>();
        var disabler = thing.AddComponent<AnimatorDisabler>();
        AudioSource click = thing.AddComponent<AudioSource>();
        var player = thing.AddComponent<ButtonClickPlayer>();
        player.clickSound = AudioClip.Create("click", 0.1f);
        // One frame lets the components start before the animator is disabled and the clicks are
        // played.
        Engine.Step(Dt);
        disabler.DisableAnimator();
        Console.WriteLine("AnimatorDisabler: animator enabled " + animator.enabled);
        // Two clicks in one frame; the one-shots are listed by clip name, and isPlaying shows
        // whether the source's own clip played.
        player.PlayClickSound();
        player.PlayClickSound();
        Console.WriteLine("ButtonClickPlayer, two clicks: one-shots [" + string.Join(", ", click.playedOneShots.Select(c => c.name)) + "], source playing " + click.isPlaying);

        new GameObject("Loader").AddComponent<LevelLoader>().LoadMainMenu();
        Console.WriteLine("LevelLoader: active scene " + SceneManager.GetActiveScene().name);

        new GameObject("FPS").AddComponent<FPSDisplay>();
        Console.Write("FPSDisplay, frames of " + frameTime + " s:");
        // Sixty frames of frameTime, with the label printed on frame 1 and on every 15th.
        for (int i = 1; i <= 60; i++)
        {
            Engine.Step(frameTime);
            if (i == 1 || i % 15 == 0) Console.Write(" " + i + ": " + GUI.labels[0].text + ";");
        }
        GUIStyle style = GUI.labels[0].style;
        Rect r = GUI.labels[0].position;
        Console.WriteLine("\n  label at (" + r.x + ", " + r.y + ") " + r.width + "x" + r.height + ", font " + style.fontSize + ", " + style.alignment + ", colour " + style.normal.textColor);
        // timeScale is halved only for this run and set back to 1 before the label is read.
        Time.timeScale = 0.5f;
        Engine.Run(30 * frameTime, frameTime);
        Time.timeScale = 1f;
        Console.WriteLine("  60 frames at timeScale 0.5: " + GUI.labels[0].text);

        var webcam = new GameObject("ARCamera").AddComponent<WebCamSetUP>();
        // Format is passed by ref; GetFormat is called before any frame and again after one.
        var format = Vuforia.Image.PIXEL_FORMAT.UNKNOWN_FORMAT;
        Console.Write("WebCamSetUP: before a frame GetFormat " + webcam.GetFormat(ref format) + ", focus " + CameraDevice.Instance.CurrentFocusMode);
        Engine.Step(Dt);
        Console.WriteLine("; after one: GetFormat " + webcam.GetFormat(ref format) + " " + format + ", focus " + CameraDevice.Instance.CurrentFocusMode);
        // While paused, the focus mode is set to normal, so after resuming the frame shows which
        // focus mode the component applies.
        Engine.Pause(true);
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_NORMAL);
        Engine.Pause(false);
        Console.Write("  paused (the camera restarts in " + CameraDevice.Instance.CurrentFocusMode + "), resumed: GetFormat " + webcam.GetFormat(ref format));
        Engine.Step(Dt);
        Console.WriteLine("; a frame later: GetFormat " + webcam.GetFormat(ref format) + ", focus " + CameraDevice.Instance.CurrentFocusMode);

        // The component's figure is printed next to DriveInfo's free space for the same persistent
        // data path.
        long free = DiskSpace.GetFreeDeviceSpace;
        Console.WriteLine("DiskSpace: " + free + " bytes free in the data folder's file system (.NET: " + new DriveInfo(Application.persistentDataPath).AvailableFreeSpace + ")");
    }
}
