/*
 * Fills the screen's pixels with a gradient whose colours encode their own position, then builds a
 * canvas with a PhotoController wired to its panels, NativeShare and VKscript. Run calls
 * TakeScreenshoot and steps eight 0.05 s frames, printing which panels are on, whether the object
 * tracker is active and whether a photo has been saved. It then reads the saved PNG's size, the
 * panel's sprite and one pixel of the screenshot texture, and compares that pixel with ScreenColor
 * at the same place. Finally it calls the plain share, the VK share after switching to Russian,
 * CancelFull and Exit, printing the state after the last two.
 */
using System;
using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Image = UnityEngine.UI.Image;

/// <summary>
/// Photo: a screen filled with a gradient, the photo UI, the player taking a photo, sharing, posting,
/// cancelling and leaving. `photo [width height]`.
/// </summary>
public static class PhotoScene
{
    public class World
    {
        public PhotoController photo;
        public GameObject objHide, panelPhoto, flashPanel;
        public NativeShare share;
        public VKscript vk;
        /// <summary>
        /// Asks the ObjectTracker on every read, so each printed frame shows the current state.
        /// </summary>
        public bool Tracking { get { return TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive; } }
    }

    /// <summary>The screen's pixel at (x, y): red grows to the right, green upwards.</summary>
    public static Color ScreenColor(int x, int y, int width, int height)
    {
        // Math.Max(1, …) avoids dividing by zero for a one-pixel-wide or one-pixel-high screen,
        // where that channel is 0 everywhere. On 64 x 48, (0, 0) gives (0, 0, 0.5) and (63, 47)
        // gives (1, 1, 0.5).
        return new Color(x / (float)Math.Max(1, width - 1), y / (float)Math.Max(1, height - 1), 0.5f);
    }

    public static World Build(int width, int height)
    {
        Screen.width = width;
        Screen.height = height;
        Screen.pixels = new Color[width * height];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                Screen.pixels[y * width + x] = ScreenColor(x, y, width, height);

        new GameObject("ARController").AddComponent<ARController>();
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        // Each panel is made under the canvas with its starting active state, which Run then
        // prints.
        Func<string, bool, GameObject> child = (name, active) =>
        {
            var go = new GameObject(name);
            go.transform.SetParent(canvas.transform);
            go.SetActive(active);
            return go;
        };
        var w = new World
        {
            objHide = child("ButtonsPanel", true),
            panelPhoto = child("PanelPhoto", false),
            flashPanel = child("FlashPanel", false),
        };
        // The Image is what later holds the photo sprite that Run reads back.
        w.panelPhoto.AddComponent<Image>();
        var go = new GameObject("PhotoController");
        w.share = go.AddComponent<NativeShare>();
        w.vk = go.AddComponent<VKscript>();
        w.photo = go.AddComponent<PhotoController>();
        w.photo.objHide = w.objHide;
        w.photo.panelPhoto = w.panelPhoto;
        w.photo.flashPanel = w.flashPanel;
        w.photo.freezePanel = child("FreezePanel", false);
        w.photo.iOSShare = child("iOSShare", true);
        w.photo.AndroidShare = child("AndroidShare", false);
        w.photo.shareController = w.share;
        w.photo.vkScript = w.vk;
        // Build returns only after one frame has run on the wired-up scene.
        Engine.Step();
        return w;
    }

    static string OnOff(bool b) { return b ? "on" : "off"; }

    public static void Run(string[] args)
    {
        int width = args.Length > 0 ? int.Parse(args[0]) : 64;
        int height = args.Length > 1 ? int.Parse(args[1]) : 48;
        World w = Build(width, height);
        Console.WriteLine("screen " + Screen.width + "x" + Screen.height + ", share buttons: iOS " + OnOff(w.photo.iOSShare.activeSelf) +
            ", Android " + OnOff(w.photo.AndroidShare.activeSelf));

        // Eight frames of 0.05 s cover 0.4 s after TakeScreenshoot.
        const float dt = 0.05f;
        Console.WriteLine("TakeScreenshoot (frames of " + dt + " s)");
        float t0 = Time.time;
        w.photo.TakeScreenshoot();
        for (int i = 0; i < 8; i++)
        {
            Engine.Step(dt);
            // {n,-3} left-pads each on/off value to three characters so the columns line up.
            Console.WriteLine(string.Format("  frame {0} +{1:0.00} s  objHide {2,-3}  flash {3,-3}  tracking {4,-3}  panel {5,-3}  saved {6}",
                Engine.Frame, Time.time - t0, OnOff(w.objHide.activeSelf), OnOff(w.flashPanel.activeSelf), OnOff(w.Tracking),
                OnOff(w.panelPhoto.activeSelf), ScreenshotManager.lastSavedPhotoName != null ? "yes" : "no"));
        }

        string path = ScreenshotManager.lastSavedPhotoName;
        byte[] png = File.ReadAllBytes(path);
        // A PNG stores its width and height as big-endian 32-bit numbers at offsets 16 and 20.
        // These bytes are reassembled into those two numbers.
        int pw = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19], ph = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
        Console.WriteLine("saved file: " + Path.GetFileName(path) + ", " + png.Length + " bytes, PNG " + pw + "x" + ph);
        Sprite sprite = w.panelPhoto.GetComponent<Image>().sprite;
        Texture2D shot = PhotoController.textureScreenShot;
        // For any screen larger than 1 x 1, the screen colour at the top-right pixel is (1, 1,
        // 0.5).
        Console.WriteLine("panel sprite: " + sprite.rect.width + "x" + sprite.rect.height + " of the photo, pivot " + sprite.pivot +
            ", top-right pixel " + shot.GetPixel(width - 1, height - 1) + " (screen " + ScreenColor(width - 1, height - 1, width, height) + ")");

        Console.WriteLine("ShareScreenshot (" + LocalizationManager.CurrentLanguage + ")");
        w.photo.ShareScreenshot();
        // The language changes before the VK share, so that share runs under the other language
        // than the plain share above.
        LocalizationManager.CurrentLanguage = "Russian";
        Console.WriteLine("ShareScreenshotViaVK (" + LocalizationManager.CurrentLanguage + ")");
        w.photo.ShareScreenshotViaVK();

        w.photo.CancelFull();
        Console.WriteLine("CancelFull: tracking " + OnOff(w.Tracking) + ", panel " + OnOff(w.panelPhoto.activeSelf));
        w.photo.Exit();
        Console.WriteLine("Exit: loaded scene " + Application.loadedLevelName);
    }
}
