// Stand-in for the native share sheet: it records and prints what it was asked to share.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public readonly List<(string path, string text)> shared = new List<(string path, string text)>();

    public void DelayedShare(string screenShotPath, string text)
    {
        shared.Add((screenShotPath, text));
        Debug.Log("share sheet: " + screenShotPath + " \"" + text + "\"");
    }
}
