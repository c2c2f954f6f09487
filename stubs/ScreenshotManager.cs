// Stand-in for the native screenshot plugin (the device's photo gallery): a saved picture becomes a PNG
// file in the data folder (the stand-in encodes PNG only, whatever extension is asked for).
using System.IO;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour
{
    static ScreenshotManager instance;
    public static string lastSavedPhotoName;

    static ScreenshotManager()
    {
        Engine.Resetting += () => lastSavedPhotoName = null;
    }

    public static ScreenshotManager Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("ScreenshotManager").AddComponent<ScreenshotManager>();
            return instance;
        }
    }

    public static void SaveImage(Texture2D texture, string fileName, string fileType)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName + ".png");
        File.WriteAllBytes(path, texture.EncodeToPNG());
        lastSavedPhotoName = path;
        Debug.Log("gallery: saved " + path);
    }
}
