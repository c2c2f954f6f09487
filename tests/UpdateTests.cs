/*
 * Checks the app update prompt against a ServerApp serving a content folder whose
 * AppInfo/Android_appInfo.json carries the server version. Check writes that file and starts the
 * server only when none is running, so one server lasts through Engine.Reset within a test. It
 * builds the scene with the app's own version and runs VerifyAndCheck. The window shown then
 * depends on how the two versions compare and on the UserKnownVersion preference.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class UpdateTests : EngineTest
{
    ServerApp server;

    /// <summary>Serves an app info with this version and builds the scene; the check runs once the network is verified.</summary>
    UpdateScene.World Check(string serverVersion, float appVersion)
    {
        string content = Path.Combine(dataPath, "content");
        Directory.CreateDirectory(Path.Combine(content, "AppInfo"));
        File.WriteAllText(Path.Combine(content, "AppInfo", "Android_appInfo.json"),
            "{\"applicationVersion\":" + serverVersion + ",\"secretKey\":\"k\",\"size\":10}");
        if (server == null) server = ServerApp.Start(0, content);
        UpdateScene.World w = UpdateScene.Build(server.Url, appVersion);
        UpdateScene.VerifyAndCheck();
        return w;
    }

    public override void Dispose()
    {
        if (server != null) server.Dispose();
        base.Dispose();
    }

    [Fact]
    public void HigherWholeVersionForcesTheUpdateAfterTheNetworkIsVerified()
    {
        string content = Path.Combine(dataPath, "content");
        Directory.CreateDirectory(content);
        // Check below reuses this server, which serves the same folder it writes the app info
        // into.
        server = ServerApp.Start(0, content);
        // Without VerifyAndCheck, a second of engine time sends no request: the check waits for
        // network verification.
        UpdateScene.Build(server.Url, 1.5f);
        Engine.Run(1f);
        Assert.Empty(server.Requests);
        Engine.Reset(dataPath);

        // 2.1 against 1.5 differs in the whole number, giving the forced window, one GET of the
        // app info and no stored known version; the update button opens the store page.
        UpdateScene.World w = Check("2.1", 1.5f);
        Assert.Equal(new[] { "GET /AppInfo/Android_appInfo.json" }, server.Requests);
        Assert.True(w.check.updateWindow.activeSelf && w.check.forceUpdate.activeSelf);
        Assert.False(w.check.lightUpdate.activeSelf);
        Assert.False(SPlayerPrefs.HasKey("UserKnownVersion"));
        w.update.onClick.Invoke();
        Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=com.SyveZa.MagicBook" }, Application.openedURLs);
    }

    [Fact]
    public void LightUpdateShowsOncePerServerVersion()
    {
        // 1.3 against 1.1 shares the whole number, so the light window shows and 1.3 is stored as
        // known.
        UpdateScene.World w = Check("1.3", 1.1f);
        Assert.True(w.check.updateWindow.activeSelf && w.check.lightUpdate.activeSelf);
        Assert.False(w.check.forceUpdate.activeSelf);
        Assert.Equal(1.3f, SPlayerPrefs.GetFloat("UserKnownVersion"));
        w.later.onClick.Invoke();
        Assert.False(w.check.updateWindow.activeSelf || w.check.lightUpdate.activeSelf);

        // After a quit and reset the same 1.3 stays hidden, while a new 1.4 shows the window again
        // and replaces the stored value.
        Engine.Quit();
        Engine.Reset(dataPath);
        w = Check("1.3", 1.1f);
        Assert.False(w.check.updateWindow.activeSelf || w.check.lightUpdate.activeSelf);

        Engine.Reset(dataPath);
        w = Check("1.4", 1.1f);
        Assert.True(w.check.lightUpdate.activeSelf);
        Assert.Equal(1.4f, SPlayerPrefs.GetFloat("UserKnownVersion"));
    }

    [Fact]
    public void SameVersionShowsNoUpdate()
    {
        // Equal versions show no window, store nothing and make exactly one request.
        UpdateScene.World w = Check("1.2", 1.2f);
        Assert.False(w.check.updateWindow.activeSelf || w.check.forceUpdate.activeSelf || w.check.lightUpdate.activeSelf);
        Assert.False(SPlayerPrefs.HasKey("UserKnownVersion"));
        Assert.Single(server.Requests);
    }
}
