/*
 * Sets up a ForceUpdate check with its window, force and light panels and Later and Update
 * buttons, then runs frames before and after the network is marked verified. After each stage it
 * prints which panels are showing and the stored UserKnownVersion. Build must run first, since
 * VerifyAndCheck and the button clicks act on the objects it creates. Run needs a server url and
 * an app version.
 */
using System;
using System.Globalization;
using BestHTTP;
using UnityEngine;
using static Program;
using UnityEngine.UI;

/// <summary>
/// The update check (ForceUpdate) against the app info on the stand-in server.
/// `update &lt;server url&gt; &lt;app version&gt;`
/// </summary>
public static class UpdateScene
{
    public class World
    {
        public ForceUpdate check;
        public Button later, update;

        /// <summary>
        /// Reads activeSelf of the window and both panels, and UserKnownVersion from SPlayerPrefs,
        /// shown as "none" when unset.
        /// </summary>
        public string State()
        {
            return "update window " + check.updateWindow.activeSelf + ", force update " + check.forceUpdate.activeSelf
                + ", light update " + check.lightUpdate.activeSelf + ", UserKnownVersion "
                + (SPlayerPrefs.HasKey("UserKnownVersion") ? SPlayerPrefs.GetFloat("UserKnownVersion").ToString(CultureInfo.InvariantCulture) : "none");
        }
    }

    public static World Build(string serverUrl, float appVersion)
    {
        new GameObject("PushNotifications").AddComponent<PushNotificationsController>();
        // The content initializer is here only for its server address; its own downloads belong to the bundles scene.
        DLCInitialization dlc = new GameObject("DLC").AddComponent<DLCInitialization>();
        // Disabled before its first frame so its Start download never runs; only baseURLServer is
        // used.
        dlc.enabled = false;
        // A url without a trailing slash gets one, so paths can be appended directly.
        dlc.baseURLServer = serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/";

        var w = new World();
        w.check = new GameObject("ForceUpdate").AddComponent<ForceUpdate>();
        w.check.appVersion = appVersion;
        w.check.updateWindow = new GameObject("UpdateWindow");
        w.check.forceUpdate = Child(w.check.updateWindow, "ForceUpdate");
        w.check.lightUpdate = Child(w.check.updateWindow, "LightUpdate");
        // Later is a child of the light panel, so it is visible in the hierarchy only while that
        // panel is active.
        w.later = Child(w.check.lightUpdate, "Later").AddComponent<Button>();
        w.later.onClick.AddListener(w.check.Later);
        w.update = Child(w.check.updateWindow, "Update").AddComponent<Button>();
        w.update.onClick.AddListener(w.check.UpdateApplication);
        // All three start hidden, so any panel shown later was switched on by the check.
        w.check.updateWindow.SetActive(false);
        w.check.forceUpdate.SetActive(false);
        w.check.lightUpdate.SetActive(false);
        return w;
    }

    /// <summary>Verifies the network and runs frames until the check's request is answered and read.</summary>
    public static int VerifyAndCheck()
    {
        // The status is set directly. Two frames start the check, WaitForReplies counts frames
        // until the reply arrives, and two more let it be read; the total includes all four extra
        // frames.
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        Engine.Step();
        Engine.Step();
        int frames = 2 + SurveyScene.WaitForReplies();
        Engine.Step();
        Engine.Step();
        return frames + 2;
    }

    public static void Run(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: update <server url> <app version>");
            return;
        }
        World w = Build(args[0], float.Parse(args[1], CultureInfo.InvariantCulture));
        Console.WriteLine("app version " + w.check.appVersion.ToString(CultureInfo.InvariantCulture) + ": " + w.State());
        // One second of frames with the network unverified shows how far the check gets before
        // verification.
        Engine.Run(1f);
        Console.WriteLine("frame " + Engine.Frame + ", network " + InternetReachabilityVerifier.Instance.status
            + ", requests running " + HTTPManager.RunningRequests + ": " + w.State());
        int frames = VerifyAndCheck();
        Console.WriteLine("network verified, check over after " + frames + " frames: " + w.State());
        Console.WriteLine("Later button " + (w.later.gameObject.activeInHierarchy ? "shown" : "hidden") + ", clicked");
        w.later.onClick.Invoke();
        Console.WriteLine("Later: " + w.State());
        Console.WriteLine("UpdateApplication clicked");
        w.update.onClick.Invoke();
        Engine.Quit();
    }
}
