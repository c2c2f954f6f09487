using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The host that does the engine's part: builds each scene in code, runs the frame loop and
/// acts as the player. `dotnet run --project example -- scene [inputs...]`.
/// </summary>
public static class Program
{
    static readonly Dictionary<string, Action<string[]>> scenes = new Dictionary<string, Action<string[]>>
    {
        { "settings", SettingsScene.Run },
        { "language", LanguageScene.Run },
        { "survey", SurveyScene.Run },
        { "code", CodeScene.Run },
        { "update", UpdateScene.Run },
        { "page", PageScene.Run },
        { "animals", AnimalsScene.Run },
        { "dino", DinoScene.Run },
        { "bundles", BundlesScene.Run },
        { "photo", PhotoScene.Run },
        { "ui", UiScene.Run },
    };

    /// <summary>A new object under a parent, as a scene's hierarchy holds it.</summary>
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    public static int Main(string[] args)
    {
        if (args.Length == 0 || !scenes.ContainsKey(args[0]))
        {
            Console.WriteLine("usage: dotnet run --project example -- <scene> [inputs...]");
            Console.WriteLine("scenes: " + string.Join(", ", scenes.Keys));
            return args.Length == 0 ? 0 : 1;
        }
        string data = Environment.GetEnvironmentVariable("DATA_DIR");
        if (string.IsNullOrEmpty(data)) data = Path.Combine(Directory.GetCurrentDirectory(), "example-data");
        Console.WriteLine("data folder: " + Path.GetFullPath(data));
        Engine.Reset(data);
        string[] rest = new string[args.Length - 1];
        Array.Copy(args, 1, rest, 0, rest.Length);
        scenes[args[0]](rest);
        return 0;
    }
}
