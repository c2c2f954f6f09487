/*
 * Tests page tracking in a simulated AR scene. A target's status is set, Scan runs with a time
 * budget in seconds and returns whether the scan ended, and then the capture, scene cache,
 * analytics, preview camera and cancel button are checked. Show tracks a page until it is shown
 * and by default loses it again; this is how most tests fill the scene cache. Info reads the
 * private on-screen measurements by reflection. The cache holds two scenes, so a third shown page
 * evicts the least recently shown one.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using Vuforia;
using Xunit;
using static PageScene;
using S = Vuforia.TrackableBehaviour.Status;

public class PageTests : EngineTest
{
    /// <summary>
    /// With lose false the page stays tracked and its scene stays visible. Otherwise NOT_FOUND is
    /// set, and one step processes the loss.
    /// </summary>
    static void Show(World w, Page p, bool lose = true)
    {
        p.target.SetStatus(S.TRACKED);
        Assert.True(Scan(w, p, 3f, false));
        if (lose) { p.target.SetStatus(S.NOT_FOUND); Engine.Step(); }
    }

    /// <summary>
    /// getInfo is non-public, so it is invoked by reflection on the page's behaviour.
    /// </summary>
    static TargetBehaviour.TargetPosInfo Info(Page p) =>
        (TargetBehaviour.TargetPosInfo)typeof(TargetBehaviour).GetMethod("getInfo", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(p.behaviour, null);

    /// <summary>
    /// Only distance 40 with no tilt shows the page. At 250 the page is too small, at 15 it does
    /// not fit whole, and a 45-degree tilt fails the level check.
    /// </summary>
    [Theory]
    [InlineData(40f, 0f, true)]
    [InlineData(250f, 0f, false)]
    [InlineData(15f, 0f, false)]
    [InlineData(40f, 45f, false)]
    public void ScanEndsOnlyForALargeWholePageWithTheDeviceLevel(float distance, float tilt, bool shown)
    {
        World w = Build(distance, tilt);
        w.cat.target.SetStatus(S.TRACKED);
        Assert.Equal(shown, Scan(w, w.cat, 3f, false));
        Assert.Equal(shown, w.detector.IsScanEnded());
        // When the scan does not end, help moves on to its second step.
        Assert.Equal(!shown, w.help.secondStep.activeSelf);
    }

    [Fact]
    public void GetInfoMeasuresTheScreenPartAndCornersAndMovesTheRegionByYOffsetAlongTheRegionsZ()
    {
        World w = Build(40f);
        Page cat = w.cat;
        cat.target.SetStatus(S.TRACKED);
        // Half extents in -1..1 screen space for half sizes 14.85 and 10.5 at distance 40, with
        // tan 30° and a 16:9 aspect: hx ≈ 14.85 / 41.06 ≈ 0.362 and hy ≈ 10.5 / 23.09 ≈ 0.455, so
        // the screen part ≈ 0.164.
        float hx = 14.85f / (40f * Mathf.Tan(30 * Mathf.Deg2Rad) * 16 / 9), hy = 10.5f / (40f * Mathf.Tan(30 * Mathf.Deg2Rad));
        TargetBehaviour.TargetPosInfo info = Info(cat);
        Assert.Equal(hx * hy, info.screenSpacePart, 3);
        Assert.Equal(-hx, info.screenSpaceCorners[0].x, 3);
        Assert.Equal(hy, info.screenSpaceCorners[2].y, 3);
        Assert.True(info.fitsIntoTheScreen);
        // With autoSize off, yOffset 5 moves the center up by 5 of the 10.5 half height, to about
        // 0.455 · 5 / 10.5 ≈ 0.217, while the covered part stays the same.
        cat.behaviour.autoSize = false;
        cat.behaviour.yOffset = 5f;
        info = Info(cat);
        Assert.Equal(0f, info.screenSpaceCenter.x, 3);
        Assert.Equal(hy * 5f / 10.5f, info.screenSpaceCenter.y, 3);
        Assert.Equal(hx * hy, info.screenSpacePart, 3);
    }

    [Fact]
    public void UnknownPrefabPathLeavesThePageUnshownWithoutError()
    {
        World w = Build(40f);
        // A page whose prefab path does not resolve is never shown, and no exception is logged.
        Page fox = AddPage(w, "Fox", "Pages/Fox");
        fox.target.SetStatus(S.TRACKED);
        Assert.False(Scan(w, fox, 2f, false));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FoundPageIsCapturedAndItsSceneShown()
    {
        World w = Build(40f);
        Page cat = w.cat;
        Show(w, cat, false);
        Assert.False(w.help.firstStep.activeSelf || w.help.secondStep.activeSelf);
        Texture2D tex = (Texture2D)cat.Texture;
        Assert.Equal((362, 256), (tex.width, tex.height));
        // The simulated screen colours each point by its position, so the bottom-left pixel holds
        // the first corner mapped as (x + 1) / 2 and (y + 1) / 2.
        Color corner = tex.GetPixel(0, 0);
        TargetBehaviour.TargetPosInfo info = Info(cat);
        Assert.Equal((info.screenSpaceCorners[0].x + 1) / 2, corner.r, 2);
        Assert.Equal((info.screenSpaceCorners[0].y + 1) / 2, corner.g, 2);
        VS_VC_Cat_ARController c = cat.Scene.GetComponent<VS_VC_Cat_ARController>();
        Assert.True(c.anim.enabled && c.UIObjectRect.gameObject.activeSelf);
        // The scene's UI object is reparented under the getter's main panel.
        Assert.Equal(w.getter.panelMain, c.UIObjectRect.parent);
        Assert.Contains(Analytics.events, e => e.name == "Page found" && (string)e.data["Page name"] == "Cat");
    }

    [Fact]
    public void LostPageHidesAndIsReshownWithoutCaptureOnlyWithinThreeSeconds()
    {
        World w = Build(40f);
        Page cat = w.cat;
        Show(w, cat);
        GameObject scene = cat.Scene;
        Texture tex = cat.Texture;
        Assert.False(scene.activeSelf || scene.GetComponent<VS_VC_Cat_ARController>().anim.enabled);
        Assert.True(w.help.firstStep.activeSelf);
        Assert.False(w.detector.IsScanEnded());
        // After a loss of 2.9 s, tracking again reshows the same scene with the same capture.
        // After 3.1 s, the page must be scanned again; it gets a new capture but reuses the cached
        // scene object.
        Engine.Run(2.9f);
        cat.target.SetStatus(S.TRACKED);
        Engine.Step();
        Assert.True(scene.activeSelf);
        Assert.Same(tex, cat.Texture);
        cat.target.SetStatus(S.NOT_FOUND);
        Engine.Run(3.1f);
        cat.target.SetStatus(S.TRACKED);
        Engine.Step();
        Assert.False(scene.activeSelf);
        Assert.True(Scan(w, cat, 3f, false));
        Assert.Same(scene, cat.Scene);
        Assert.NotSame(tex, cat.Texture);
    }

    [Fact]
    public void PauseIsALossThatClearsTheCancelButton()
    {
        World w = Build(40f);
        Page cat = w.cat;
        Show(w, cat, false);
        // The listener is there so its removal on pause can be seen.
        w.getter.btnCancel.onClick.AddListener(() => { });
        // Pausing counts as losing the page: the scene and cancel button are hidden, and the
        // cancel listeners are cleared.
        Engine.Pause(true);
        Assert.False(cat.Scene.activeSelf || w.getter.btnCancel.gameObject.activeSelf);
        Assert.Equal(0, w.getter.btnCancel.onClick.ListenerCount);
        Assert.False(w.detector.IsScanEnded());
        Engine.Pause(false);
        Assert.True(Scan(w, cat, 3f, false));
    }

    [Fact]
    public void CacheKeepsTwoScenesDroppingTheLeastRecentlyShown()
    {
        World w = Build(40f);
        Page cat = w.cat, bee = w.bee, dog = w.dog;
        // After cat, bee and dog, cat is evicted along with its UI. Showing bee makes dog the
        // least recent, so showing cat then evicts dog and keeps bee.
        Show(w, cat);
        RectTransform catUI = cat.Scene.GetComponent<VS_VC_Cat_ARController>().UIObjectRect;
        Show(w, bee);
        Show(w, dog);
        Assert.Null(cat.Scene);
        Assert.True(catUI == null);
        Show(w, bee);
        Show(w, cat);
        Assert.Null(dog.Scene);
        Assert.NotNull(bee.Scene);
    }

    [Fact]
    public void DestroyingOnePageKeepsTheSharedCacheForTheOthers()
    {
        World w = Build(40f);
        Show(w, w.cat);
        GameObject scene = w.cat.Scene;
        // Destroying another page's target leaves the shared cache working, and cat's scene is
        // reused after dog is shown.
        Object.Destroy(w.bee.target.gameObject);
        Engine.Step();
        Show(w, w.dog);
        Show(w, w.cat);
        Assert.Empty(Engine.Exceptions);
        Assert.Same(scene, w.cat.Scene);
    }

    [Fact]
    public void PageTexturesGoOnOwnMaterialCopiesAndRalsaroMaterialsAreClearedOnEviction()
    {
        World w = Build(40f);
        Page cat = w.cat, bee = w.bee, dog = w.dog;
        Show(w, cat);
        // The prefab's shared material stays untextured, so captures go onto material copies.
        Assert.Null(Resources.Load<GameObject>("Pages/Cat").GetComponent<Renderer>().sharedMaterial.mainTexture);
        Show(w, bee, false);
        RalsaroTargetScene ralsaro = bee.Scene.GetComponent<RalsaroTargetScene>();
        Material[] body = bee.Scene.transform.GetChild(0).GetComponent<Renderer>().materials;
        // Every colBockMaterials entry and every body material carries the current capture, and
        // the body materials keep render queues 3000 and 2000.
        Assert.All(ralsaro.colBockMaterials.Concat(body), m => Assert.Same(ralsaro.currentTexture, m.mainTexture));
        Assert.Equal(new[] { 3000, 2000 }, body.Select(m => m.renderQueue));
        // The array is kept so it can be checked after bee's scene is evicted; showing cat, then
        // dog, pushes bee out of the two-slot cache.
        Material[] shared = ralsaro.colBockMaterials;
        bee.target.SetStatus(S.NOT_FOUND);
        Show(w, cat);
        Show(w, dog);
        Assert.All(shared, m => Assert.Null(m.mainTexture));
    }

    /// <summary>
    /// With the third Build argument true, the scene stays active with the cancel button even after
    /// the loss; the following tests start from this preview state.
    /// </summary>
    World Preview(out Page cat)
    {
        World w = Build(40f, 0f, true);
        cat = w.cat;
        Show(w, cat);
        Assert.True(cat.Scene.activeSelf && w.getter.btnCancel.gameObject.activeSelf);
        return w;
    }

    [Fact]
    public void GlideHandsOverToTheCameraControllerNearThePage()
    {
        World w = Preview(out Page cat);
        int frames = 0;
        // The camera controller must take over 30 to 120 frames in, within 2 units of the page's z
        // and before the look finishes; once the look finishes, the distance is -60.
        while (!w.freeCamera.enabled) { Engine.Step(); frames++; }
        Assert.InRange(Mathf.Abs(Mathf.Round(w.look.transform.position.z) - PageAt.z), 0, 2);
        Assert.False(w.look.isFinish);
        Assert.InRange(frames, 30, 120);
        while (!w.look.isFinish) Engine.Step();
        Assert.Equal(-60, w.freeCamera.dist, 0);
    }

    [Fact]
    public void DragAndPinchStayWithinTheirLimits()
    {
        World w = Preview(out Page cat);
        while (!w.look.isFinish) Engine.Step();
        // A 1000-unit one-finger drag leaves the pitch at its 70-degree limit.
        w.gesture.Feed(1, new Vector2(0, -1000));
        Engine.Run(0.5f);
        Assert.Equal(70f, w.look.transform.eulerAngles.x, 1);
        // Pinch factors applied in turn reach -50, -30, -90, then stay at -30, so -30 and -90 are
        // the ends. localPosition.z must track the distance after every step.
        foreach (var (scale, dist) in new[] { (1.05f, -50f), (1.2f, -30f), (0.5f, -90f), (3f, -30f) })
        {
            w.gesture.Feed(2, Vector2.zero, scale);
            Engine.Step();
            Assert.InRange(w.freeCamera.dist, dist - 0.5f, dist + 0.5f);
            Assert.Equal(w.freeCamera.dist, w.freeCamera.transform.localPosition.z);
        }
        // Switching to portrait puts the camera at z -45.
        Screen.orientation = ScreenOrientation.Portrait;
        Engine.Step();
        Assert.Equal(-45f, w.freeCamera.transform.localPosition.z, 3);
    }

    [Fact]
    public void CancelEndsThePreviewAndFindingAnotherPageEndsItToo()
    {
        World w = Preview(out Page cat);
        // Tracking and losing the previewed page again does not end the preview.
        cat.target.SetStatus(S.TRACKED);
        Engine.Step();
        cat.target.SetStatus(S.NOT_FOUND);
        Engine.Run(65.5f);
        // Cancel sends exactly one Unlock Book event with a Use time of 1.05, hides the scene and
        // button, clears the listeners and returns help to its first step.
        w.getter.btnCancel.onClick.Invoke();
        var e = Assert.Single(Analytics.events, x => x.name == "Unlock Book");
        Assert.Equal(("Unlock Book", "Cat"), (e.name, (string)e.data["Page name"]));
        Assert.Equal(1.05f, (float)e.data["Use time"], 2);
        Assert.False(cat.Scene.activeSelf || w.getter.btnCancel.gameObject.activeSelf);
        Assert.Equal(0, w.getter.btnCancel.onClick.ListenerCount);
        Assert.True(w.help.firstStep.activeSelf);
        // In a new preview, tracking another page ends it at once, without a step.
        Show(w, cat);
        w.bee.target.SetStatus(S.TRACKED);
        Assert.False(cat.Scene.activeSelf);
    }
}
