/*
 * Exercises the downloadable-content path end to end. MakeContent writes a content folder a server
 * can host. Build resets the asset bundle manager's static state and assembles a page whose prefab
 * and speech clip come from the "pages" and "speech" bundles. Show tracks the page and steps
 * frames until the scene and its speech are in place. Run chooses between writing content and
 * loading it, can spoil the cached speech bundle or cut the network mid-download through
 * CutAfterFirstFragment, and lists the cache folder before and after. State and PrintCache only
 * read the managers, the cached files and their stored prefs.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using AssetBundles;
using BestHTTP;
using I2.Loc;
using UnityEngine;
using Vuforia;

/// <summary>
/// Downloadable content: a page whose prefab is in the server's "pages" bundle and whose speech clip is in its "speech" bundle.
/// `bundles <server url> [stream] [broken]`: broken spoils the cached speech bundle first; stream streams the downloads
/// and cuts the network after the first fragment of a bundle larger than one.
/// `bundles content <folder> [pages padding KB]` writes a content folder whose pages bundle is padded that much.
/// </summary>
public static class BundlesScene
{
    public const string Prefab = "CatBundlePage";
    /// <summary>
    /// The speech bundle lists one clip per language postfix. Build registers each as a 3-second
    /// clip, and the prefab's controller asks for cat_speech.
    /// </summary>
    static readonly string[] Clips = { "cat_speech", "cat_speech_en", "cat_speech_he", "cat_speech_cz" };

    public class World
    {
        public PageScene.World page;
        public PageScene.Page book;
        public DLCContentManager content;
        public SoundController sound;
    }

    /// <summary>The platform's folder of a content folder: the manifest bundle and the two bundles, the pages one padded.</summary>
    public static void MakeContent(string folder, int paddingBytes = 0)
    {
        string dir = Path.Combine(folder, Utility.GetPlatformName());
        Directory.CreateDirectory(dir);
        // Each bundle is a text file with a header line and then one asset name per line. Padding
        // adds a line of '#' followed by that many dots, so 2 KB gives 2048 dots and a larger
        // pages file.
        string pages = "AssetBundle\n" + Prefab + "\n" + (paddingBytes > 0 ? "#" + new string('.', paddingBytes) + "\n" : "");
        string speech = "AssetBundle\n" + string.Join("\n", Clips) + "\n";
        File.WriteAllText(Path.Combine(dir, "pages"), pages);
        File.WriteAllText(Path.Combine(dir, "speech"), speech);
        // The manifest file is named after the platform and pairs each bundle with the lowercase
        // hex MD5 of the exact text written, so any change to a bundle changes its listed hash.
        File.WriteAllText(Path.Combine(dir, Utility.GetPlatformName()), $"AssetBundle\npages {Hash(pages)}\nspeech {Hash(speech)}\n");
    }

    static string Hash(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

    public static World Build(string url, bool stream, string postfix = "en")
    {
        // The manager's state is static. These resets keep a second Build from starting with a
        // loaded manifest, a set failure flag, bundles in memory or earlier errors.
        AssetBundleManager.AssetBundleManifestObject = null;
        AssetBundleManager.IsManifestDontLoaded = false;
        AssetBundleManager.m_LoadedAssetBundles.Clear();
        AssetBundleManager.m_DownloadingErrors.Clear();
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        HTTPManager.Logger.Level = BestHTTP.Logger.Loglevels.Information;

        GameObject prefab = Engine.Prefab(Prefab);
        prefab.SetActive(false);
        prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { name = "CatBundlePage" };
        prefab.AddComponent<DefaultTargetScene>();
        prefab.AddComponent<BaseSceneController>().speechClipName = "cat_speech";
        // The prefab and each clip are registered under the names the bundles list.
        Resources.Register(Prefab, prefab);
        foreach (string clip in Clips) Resources.Register(clip, AudioClip.Create(clip, 3f));

        World w = new World { page = PageScene.Build() };
        GameObject dlc = new GameObject("DLC");
        // The object is inactive while its fields are set and is activated only afterwards. Its
        // components therefore wake with the server url, versions, bundle names and postfix
        // already in place. The sound object below is built the same way.
        dlc.SetActive(false);
        DLCInitialization init = dlc.AddComponent<DLCInitialization>();
        // A trailing slash is added when missing because paths are formed by appending to this
        // url, as Run does with the platform name and "/pages".
        init.baseURLServer = url.EndsWith("/") ? url : url + "/";
        init.bundleVersions = new[] { new BundleVersion { bundleName = "pages", version = 1.2f }, new BundleVersion { bundleName = "speech", version = 1f } };
        w.content = dlc.AddComponent<DLCContentManager>();
        w.content.currentPrefabsBundle = "pages";
        w.content.currentSpeechBundle = "speech";
        w.content.currentLanguagePostfix = postfix;
        // Run installs the network cut only when streaming is on.
        w.content.isStreamingLoading = stream;
        dlc.SetActive(true);

        GameObject sound = new GameObject("Sound");
        sound.SetActive(false);
        sound.AddComponent<AudioSource>();
        w.sound = sound.AddComponent<SoundController>();
        w.sound.speechButton = new GameObject("SpeechButton");
        sound.SetActive(true);

        w.book = PageScene.AddPage(w.page, "CatBundle", null);
        w.book.behaviour.prefabNameInBundle = Prefab;
        return w;
    }

    /// <summary>
    /// Cached bundles live in the cache folder under their bundle names. PrintCache keys the stored
    /// hash and version by the same names.
    /// </summary>
    public static string CacheFile(string bundle) => Path.Combine(Singleton<DLCInitialization>.Instance.cacheFolder, bundle);

    /// <summary>Goes offline once a streamed download of the url has stored part of the file, and back online after a while.</summary>
    public static void CutAfterFirstFragment(string url, float offlineSeconds = 0.5f)
    {
        // The Uri round trip gives the string form used as the prefix of the progress keys. The
        // callback runs each frame until it returns false.
        string key = new Uri(url).ToString();
        float restoreAt = -1;
        Engine.EveryFrame(() =>
        {
            // A negative restoreAt means the network has not been cut yet. Once it is cut,
            // restoreAt holds the game time at which to bring it back.
            if (restoreAt < 0)
            {
                int done = SPlayerPrefs.GetInt(key + "DownloadProgress"), length = SPlayerPrefs.GetInt(key + "DownloadLength");
                // This waits while no progress is stored and again once the download is complete,
                // so the cut happens only mid-download. For example, 16384 of 40000 bytes at t =
                // 2.1 goes offline until 2.6 with the default half second.
                if (done <= 0 || done >= length) return true;
                InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.Offline;
                Console.WriteLine($"  f{Engine.Frame}: network lost at {done} of {length} bytes");
                restoreAt = Time.time + offlineSeconds;
                return true;
            }
            if (Time.time < restoreAt) return true;
            InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
            Console.WriteLine($"  f{Engine.Frame}: network back");
            // Returning false ends the per-frame callback once the network is back, so the cut
            // happens only once.
            return false;
        });
    }

    static string State(World w)
    {
        GameObject scene = w.book.Scene;
        AudioClip clip = w.sound.speechSound;
        // The manifest shows as loaded when the manifest object is set, failed when the not-loaded
        // flag is up, and '-' otherwise.
        return $"manifest {(AssetBundleManager.AssetBundleManifestObject ? "loaded" : AssetBundleManager.IsManifestDontLoaded ? "failed" : "-")}, " +
            $"in memory [{string.Join(",", AssetBundleManager.m_LoadedAssetBundles.Keys)}], progress {w.content.downloadProgress:0.00}, " +
            $"scene {(scene ? scene.name + (scene.activeSelf ? " on" : " off") : "-")}, speech {(clip ? clip.name : "-")}";
    }

    /// <summary>Tracks the page and steps until its scene shows with its speech loaded, or time runs out.</summary>
    public static bool Show(World w, float seconds = 10f, bool print = false)
    {
        w.book.target.SetStatus(TrackableBehaviour.Status.TRACKED);
        string last = null;
        // The deadline is measured on Time.time, which is read again after each step.
        for (float end = Time.time + seconds; Time.time < end;)
        {
            // While HTTP requests are running, the thread sleeps 5 ms per frame, giving downloads
            // real time to progress between steps.
            if (HTTPManager.RunningRequests > 0) Thread.Sleep(5);
            Engine.Step();
            string s = State(w);
            // Only changed states are printed, so each line marks a transition.
            if (print && s != last) Console.WriteLine($"  f{Engine.Frame}: {s}");
            last = s;
            // Success needs all three: the scene object exists, it is active, and a speech clip is
            // loaded. A scene shown without speech keeps the loop stepping.
            if (w.book.Scene && w.book.Scene.activeSelf && w.sound.speechSound) return true;
        }
        return false;
    }

    static void PrintCache(string when)
    {
        string dir = Singleton<DLCInitialization>.Instance.cacheFolder;
        Console.WriteLine($"cache {when}: {dir}");
        if (!Directory.Exists(dir)) return;
        // Files are sorted by path so the listing order is stable. Each line adds the hash and
        // version stored in prefs under the file name, or '-' when absent.
        foreach (string file in Directory.GetFiles(dir).OrderBy(f => f))
        {
            string name = Path.GetFileName(file);
            Console.WriteLine($"  {name}: {new FileInfo(file).Length} bytes, hash {SPlayerPrefs.GetString(name + "hash", "-")}, " +
                $"version {(SPlayerPrefs.HasKey(name + "version") ? SPlayerPrefs.GetFloat(name + "version").ToString(System.Globalization.CultureInfo.InvariantCulture) : "-")}");
        }
    }

    public static void Run(string[] args)
    {
        if (args.Length >= 2 && args[0] == "content")
        {
            // The padding argument is in kilobytes, so 3 becomes 3072 bytes.
            int padding = args.Length > 2 ? int.Parse(args[2]) * 1024 : 0;
            MakeContent(args[1], padding);
            Console.WriteLine($"content written to {Path.GetFullPath(args[1])}, pages bundle padded by {padding} bytes");
            return;
        }
        if (args.Length == 0)
        {
            Console.WriteLine("usage: bundles <server url> [stream] [broken] | bundles content <folder> [pages padding KB]");
            return;
        }
        bool stream = args.Contains("stream");
        World w = Build(args[0], stream);
        Console.WriteLine($"language {LocalizationManager.CurrentLanguage}, postfix {w.content.currentLanguagePostfix}, streaming {(stream ? "on" : "off")}");
        // Only an existing cached file is overwritten. Its content then differs from what was
        // downloaded, and the next load runs into that.
        if (args.Contains("broken") && File.Exists(CacheFile("speech")))
        {
            File.WriteAllText(CacheFile("speech"), "broken");
            Console.WriteLine("speech cache file broken");
        }
        PrintCache("before");
        // The cut watches the pages bundle's url, built from the server url and platform name the
        // same way MakeContent lays out the folder.
        if (stream) CutAfterFirstFragment(Singleton<DLCInitialization>.Instance.baseURLServer + Utility.GetPlatformName() + "/pages");
        Console.WriteLine("page tracked:");
        bool shown = Show(w, 10f, true);
        Console.WriteLine(shown
            ? $"shown: {w.book.Scene.name} under {w.book.Scene.transform.parent.name}, speech {w.sound.speechSound.name}, speech button {(w.sound.speechButton.activeSelf ? "on" : "off")}"
            : "not shown within 10 s");
        // Exceptions collected by the engine are printed before quitting. The cache is listed
        // after Quit.
        foreach (Exception e in Engine.Exceptions) Console.WriteLine("exception: " + e.Message);
        Engine.Quit();
        PrintCache("after");
    }
}
