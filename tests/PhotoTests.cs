/*
 * Runs the photo flow on a small simulated screen. TakeScreenshoot hides UI, stops tracking, saves
 * a PNG into the data folder and shows it in the photo panel. Share, post, cancel and exit then
 * work from that saved state. Engine.Run(0.4f, 0.05f) lets the whole sequence play out before
 * those actions.
 */
using System;
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Xunit;

public class PhotoTests : EngineTest
{
    [Fact]
    public void TakeScreenshootHidesCapturesSavesFlashesAndShowsThePhoto()
    {
        PhotoScene.World w = PhotoScene.Build(6, 4);
        w.photo.TakeScreenshoot();
        Assert.False(w.objHide.activeSelf);
        // Per 0.05 s frame: objHide, flash, tracking, panel.
        string[] expected = { "off off on off", "off on on off", "off on on off", "on off on off", "on off on off", "on off off on" };
        foreach (string e in expected)
        {
            Engine.Step(0.05f);
            // The saved photo name is set from the first frame on.
            Assert.NotNull(ScreenshotManager.lastSavedPhotoName);
            Assert.Equal(e, string.Join(" ", new[] { w.objHide.activeSelf, w.flashPanel.activeSelf, w.Tracking, w.panelPhoto.activeSelf }.Select(b => b ? "on" : "off")));
        }
        Assert.Empty(Engine.Exceptions);

        Texture2D shot = PhotoController.textureScreenShot;
        // Each captured pixel must equal the simulated screen colour at its position; they are
        // compared as strings.
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 6; x++)
                Assert.Equal(PhotoScene.ScreenColor(x, y, 6, 4).ToString(), shot.GetPixel(x, y).ToString());
        Assert.Same(shot, w.panelPhoto.GetComponent<UnityEngine.UI.Image>().sprite.texture);

        string path = ScreenshotManager.lastSavedPhotoName;
        // The file sits directly in dataPath.
        Assert.Equal(Path.Combine(dataPath, Path.GetFileName(path)), path);
        Assert.Equal(shot.EncodeToPNG(), File.ReadAllBytes(path));
        // The name carries the 24-hour clock's hour (a 12-hour one would repeat names twice a day).
        string name = Path.GetFileNameWithoutExtension(path);
        // The name is the ZalneTix_ prefix followed by a timestamp. It must parse in this format
        // and lie within 5 seconds of now.
        DateTime taken = DateTime.ParseExact(name.Substring("ZalneTix_".Length), "yyyy_MM_dd_HH_mm_ss", null);
        Assert.InRange((DateTime.Now - taken).TotalSeconds, 0, 5);
    }

    [Fact]
    public void ShareAndPostUseTheSavedPhotoAndTheLocalizedText()
    {
        PhotoScene.World w = PhotoScene.Build(4, 4);
        w.photo.TakeScreenshoot();
        Engine.Run(0.4f, 0.05f);
        // The language switches after the shot, so share and post must take the text localized at
        // the time of the call.
        LocalizationManager.CurrentLanguage = "Russian";
        string text = ScriptLocalization.Get("shareText");
        Assert.StartsWith("Смотри", text);

        w.photo.ShareScreenshot();
        w.photo.ShareScreenshotViaVK();
        // Share gets the saved path and text. The VK post uses the file name without extension,
        // the same texture and the same text.
        Assert.Equal((ScreenshotManager.lastSavedPhotoName, text), Assert.Single(w.share.shared));
        var post = Assert.Single(w.vk.posts);
        Assert.Equal(Path.GetFileNameWithoutExtension(ScreenshotManager.lastSavedPhotoName), post.name);
        Assert.Same(PhotoController.textureScreenShot, post.picture);
        Assert.Equal(text, post.text);
    }

    [Fact]
    public void CancelRestartsTrackingAndHidesThePanelAndExitLoadsTheMenu()
    {
        PhotoScene.World w = PhotoScene.Build(4, 4);
        w.photo.TakeScreenshoot();
        Engine.Run(0.4f, 0.05f);
        Assert.False(w.Tracking);

        w.photo.CancelFull();
        Assert.True(w.Tracking);
        Assert.False(w.panelPhoto.activeSelf);
        // The first texture is kept so the test can show that a new shot destroys it.
        Texture2D first = PhotoController.textureScreenShot;
        w.photo.TakeScreenshoot();
        Engine.Run(0.4f, 0.05f);
        Assert.True(first == null);
        Assert.Same(PhotoController.textureScreenShot, w.panelPhoto.GetComponent<UnityEngine.UI.Image>().sprite.texture);
        w.photo.Exit();
        // Exit loads the MainMenu level.
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
