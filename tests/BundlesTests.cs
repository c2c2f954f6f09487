/*
 * Tests asset bundle download and caching against a local server that serves a content folder
 * generated for each test. The constructor writes that content and starts the server. Each test
 * builds a scene with Play, then reads the server's log of request lines to see which bundles were
 * fetched. It also compares cached files under the data folder's DLC directory byte for byte with
 * the served ones. Restart resets the engine on the same data folder and empties the request log,
 * so a second Play sees only what a new launch requests.
 */
using System;
using System.IO;
using System.Threading;
using AssetBundles;
using BestHTTP;
using I2.Loc;
using UnityEngine;
using Xunit;

public class BundlesTests : EngineTest
{
    readonly string content;
    readonly ServerApp server;

    public BundlesTests()
    {
        content = Path.Combine(dataPath, "content");
        BundlesScene.MakeContent(content, 150 * 1024);
        // Tests take the address from server.Url rather than assuming a port.
        server = ServerApp.Start(0, content);
    }

    public override void Dispose()
    {
        // The server is stopped before base.Dispose deletes dataPath, which also holds the content
        // folder it serves.
        server.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// Show must succeed for every test that goes through Play; stream picks the streamed download
    /// path that the cut-off test relies on.
    /// </summary>
    BundlesScene.World Play(bool stream = false)
    {
        BundlesScene.World w = BundlesScene.Build(server.Url, stream);
        Assert.True(BundlesScene.Show(w));
        return w;
    }

    /// <summary>
    /// Acts as a relaunch: engine state is reset but the data folder and its DLC cache stay, and
    /// the request log is emptied so later asserts see only the second run.
    /// </summary>
    void Restart()
    {
        Engine.Quit();
        Engine.Reset(dataPath);
        lock (server.Requests) server.Requests.Clear();
    }

    string[] Requests()
    {
        // Copies the log under the same lock that Restart clears it under, so asserts work on a
        // stable array.
        lock (server.Requests) return server.Requests.ToArray();
    }

    string Cached(string bundle) => Path.Combine(dataPath, "DLC", bundle);

    /// <summary>
    /// The reference file is the one served from content/Android under the same bundle name.
    /// </summary>
    void AssertCachedAsServed(string bundle) =>
        Assert.Equal(File.ReadAllBytes(Path.Combine(content, "Android", bundle)), File.ReadAllBytes(Cached(bundle)));

    [Fact]
    public void FirstRunDownloadsCachesAndShowsBundledPageWithSpeech()
    {
        BundlesScene.World w = Play();

        // On a first run, the bundle named Android is requested before pages and speech, in
        // exactly this order.
        Assert.Equal(new[] { "GET /Android/Android", "GET /Android/pages", "GET /Android/speech" }, Requests());
        AssertCachedAsServed("pages");
        AssertCachedAsServed("speech");
        // Caching also records the pages hash, taken from the loaded AssetBundleManifestObject,
        // and a version of 1.2 in SPlayerPrefs.
        Assert.Equal(AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash("pages").ToString(), SPlayerPrefs.GetString("pageshash"));
        Assert.Equal(1.2f, SPlayerPrefs.GetFloat("pagesversion"));
        Assert.Equal(BundlesScene.Prefab + "(Clone)", w.book.Scene.name);
        Assert.Equal("cat_speech_en", w.sound.speechSound.name);
        Assert.True(w.sound.speechButton.activeSelf);
    }

    [Fact]
    public void SecondRunLoadsBothBundlesFromCacheWithNoRequest()
    {
        Play();
        Restart();
        BundlesScene.World w = Play();

        // With both bundles cached, the Android request is the only one on the second run.
        Assert.Equal(new[] { "GET /Android/Android" }, Requests());
        Assert.Equal("cat_speech_en", w.sound.speechSound.name);
    }

    [Fact]
    public void BrokenCacheFileIsDroppedAndDownloadedAgain()
    {
        Play();
        Restart();
        // Only the speech file is corrupted, so only speech is fetched and rewritten, while pages
        // still loads from cache.
        File.WriteAllText(Cached("speech"), "broken");
        BundlesScene.World w = Play();

        Assert.Contains("GET /Android/speech", Requests());
        Assert.DoesNotContain("GET /Android/pages", Requests());
        AssertCachedAsServed("speech");
        Assert.Equal("cat_speech_en", w.sound.speechSound.name);
    }

    [Fact]
    public void StreamedDownloadCutOffGoesOnWithRangeFromStoredOffset()
    {
        string url = server.Url + "Android/pages";
        // The first pages response is cut after one fragment. The next logged request must resume
        // with a range from byte 65536.
        BundlesScene.CutAfterFirstFragment(url);
        BundlesScene.World w = Play(true);

        string[] requests = Requests();
        int first = Array.IndexOf(requests, "GET /Android/pages");
        Assert.True(first >= 0);
        Assert.Equal("GET /Android/pages bytes=65536-", requests[first + 1]);
        AssertCachedAsServed("pages");
        Assert.Equal(1f, w.content.downloadProgress);
        // Once the download completes, progress reads 1 and the DownloadProgress key stored for
        // the URL is removed.
        Assert.False(SPlayerPrefs.HasKey(url + "DownloadProgress"));
        Assert.Equal(BundlesScene.Prefab + "(Clone)", w.book.Scene.name);
    }

    [Fact]
    public void CacheLoadWithoutLoadingToMemoryKeepsTheCachedFile()
    {
        Play();
        lock (server.Requests) server.Requests.Clear();
        // Once Play has cached pages, this download with flags false and true makes no request,
        // leaves assetBundle null and keeps the cached file unchanged.
        AssetBundleDownloadFromHTTP download = new AssetBundleDownloadFromHTTP("pages", new HTTPRequest(new Uri(server.Url + "Android/pages")), false, true);
        download.StartLoading();
        while (download.Update()) Engine.Step();

        Assert.Empty(Requests());
        AssertCachedAsServed("pages");
        Assert.Null(download.assetBundle);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SpeechClipIsPickedByLanguageAndPostfixOrNoneIsThere(bool stream)
    {
        BundlesScene.World w = BundlesScene.Build(server.Url, stream);
        // One step lets start-up code run before any speech is loaded.
        Engine.Step();

        // The clip depends on language and postfix together: Russian with en gives plain
        // cat_speech, while English with he gives cat_speech_he.
        Assert.Equal("cat_speech", LoadSpeech(w, "Russian", "en"));
        Assert.Equal("cat_speech_he", LoadSpeech(w, "English", "he"));
        Assert.Null(LoadSpeech(w, "English", "xx"));
        Assert.False(w.sound.speechButton.activeSelf);
        // A bundle name the server lacks is still requested, and it yields no clip.
        w.content.currentSpeechBundle = "nosuch";
        Assert.Null(LoadSpeech(w, "English", "en"));
        Assert.Contains("GET /Android/nosuch", Requests());
    }

    /// <summary>
    /// Runs LoadContentFromBundle on a new controller, then steps until a second coroutine that
    /// waits on it signals done. The loop is capped at 2000 steps, and Assert.True fails if the cap
    /// is reached.
    /// </summary>
    static string LoadSpeech(BundlesScene.World w, string language, string postfix)
    {
        LocalizationManager.CurrentLanguage = language;
        w.content.currentLanguagePostfix = postfix;
        BaseSceneController scene = new GameObject("Scene").AddComponent<BaseSceneController>();
        scene.speechClipName = "cat_speech";
        Coroutine load = scene.StartCoroutine(scene.LoadContentFromBundle());
        bool done = false;
        scene.StartCoroutine(Wait(load, () => done = true));
        for (int i = 0; !done && i < 2000; i++)
        {
            // While HTTP requests are running, each step sleeps 5 ms so the server thread can
            // answer; across 2000 steps that adds up to at most about 10 s.
            if (HTTPManager.RunningRequests > 0) Thread.Sleep(5);
            Engine.Step();
        }
        Assert.True(done);
        return scene.speechClip ? scene.speechClip.name : null;
    }

    /// <summary>
    /// Yielding a Coroutine resumes only after that coroutine has finished, so then runs once the
    /// load has ended.
    /// </summary>
    static System.Collections.IEnumerator Wait(Coroutine c, Action then)
    {
        yield return c;
        then();
    }
}
