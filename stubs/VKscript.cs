// Stand-in for the VK social network poster (a sign-in service): it records and prints what it was asked to post.
using System.Collections.Generic;
using UnityEngine;

public class VKscript : MonoBehaviour
{
    public readonly List<(string name, Texture2D picture, string text)> posts = new List<(string name, Texture2D picture, string text)>();

    public void PostToVK(string name, Texture2D picture, string text)
    {
        posts.Add((name, picture, text));
        Debug.Log("VK post: " + name + " (" + picture.width + "x" + picture.height + ") \"" + text + "\"");
    }
}
