using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Job `page`: the AR camera looks down at a 29.7 x 21 page lying at PageAt; the camera frame's colours encode their
/// place in the frame (red = x, green = y). The host reports each page's tracking status as the tracker would.
/// `page [distance] [tilt degrees] [preview [drag x] [drag y] [pinch scale]]`
/// </summary>
public static class PageScene
{
    public static readonly Vector3 PageAt = new Vector3(10, 0, 30);

    public class World
    {
        public Camera arCamera;
        public TargetDetector detector;
        public HelpController help;
        public ComponentGetter getter;
        public LookAtGameObject look;
        public CameraController freeCamera;
        public ScreenTransformGesture gesture;
        public readonly Dictionary<string, Page> pages = new Dictionary<string, Page>();
    }

    public class Page
    {
        public ImageTargetBehaviour target;
        public TargetBehaviour behaviour;
        /// <summary>The page's scene once shown: it stays under the target, hidden or not, until the cache drops it.</summary>
        public GameObject Scene => target.transform.childCount > 0 ? target.transform.GetChild(0).gameObject : null;
        public Texture Texture => Scene ? Scene.GetComponent<Renderer>().material.mainTexture : null;
    }

    /// <summary>Sets a field as the inspector would, private serialized ones included.</summary>
    public static void Wire(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);

    static GameObject Make(string name, Transform parent = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        return go;
    }

    static Material Mat(string name, Texture tex = null) => new Material(Shader.Find("Unlit/Texture")) { name = name, mainTexture = tex };

    public static World Build(float distance = 40f, float tilt = 0f, bool preview = false)
    {
        PlayerPrefs.SetInt("EnablePreview", preview ? 1 : 0);
        World w = new World();
        float t = tilt * Mathf.Deg2Rad;
        Input.acceleration = new Vector3(0, -Mathf.Sin(t), -Mathf.Cos(t));

        GameObject cam = Make("ARCamera", null, "MainCamera");
        cam.transform.position = PageAt + new Vector3(0, distance * Mathf.Cos(t), -distance * Mathf.Sin(t));
        cam.transform.rotation = Quaternion.Euler(90 - tilt, 0, 0);
        w.arCamera = cam.AddComponent<Camera>();

        Texture2D frame = new Texture2D(320, 180);
        for (int y = 0; y < frame.height; y++)
            for (int x = 0; x < frame.width; x++)
                frame.SetPixel(x, y, new Color((x + 0.5f) / frame.width, (y + 0.5f) / frame.height, 0.5f));
        frame.Apply();
        GameObject plane = Make("BackgroundPlane", cam.transform);
        plane.transform.localScale = new Vector3(16, 1, 9);
        plane.AddComponent<MeshRenderer>().sharedMaterial = Mat("CameraFrame", frame);
        GameObject bgCam = Make("BackgroundCamera", plane.transform);
        bgCam.AddComponent<Camera>().enabled = false;
        Make("RTTCamera", null, "RTTCamera").AddComponent<CameraImageAccess>().backgroundPlaneCamera = bgCam.AddComponent<BackgroundPlaneCameraScript>();
        w.detector = Make("TargetDetector", null, "TargetDetector").AddComponent<TargetDetector>();

        GameObject ui = Make("UI");
        ui.SetActive(false);
        w.getter = ui.AddComponent<ComponentGetter>();
        w.getter.panelMain = new GameObject("PanelMain", typeof(RectTransform)).GetComponent<RectTransform>();
        w.getter.captureRegionTransform = Make("CaptureRegion").transform;
        w.getter.btnCancel = Make("btnCancel", ui.transform).AddComponent<Button>();
        w.getter.btnCancel.gameObject.SetActive(false);
        w.help = ui.AddComponent<HelpController>();
        w.help.firstStep = Make("HintFirst", ui.transform);
        w.help.secondStep = Make("HintSecond", ui.transform);
        w.help.secondStep.SetActive(false);
        ui.AddComponent<ARController>();
        ui.AddComponent<CustomPlayerSettings>();
        ui.SetActive(true);

        GameObject pivot = Make("FreeLook");
        pivot.SetActive(false);
        w.look = pivot.AddComponent<LookAtGameObject>();
        w.look.enabled = false;
        GameObject free = Make("PreviewCamera", pivot.transform);
        w.gesture = free.AddComponent<ScreenTransformGesture>();
        w.freeCamera = free.AddComponent<CameraController>();
        w.freeCamera.ManipulationGesture = w.gesture;
        w.freeCamera.lookScript = w.look;
        w.freeCamera.minDistance = -30;
        w.freeCamera.maxDistance = -90;
        w.look.cameraScript = w.freeCamera;
        w.look.cameraObj = free.AddComponent<Camera>();
        w.look.dist = -60;
        w.look.distanceFinish = 0.5f;
        w.look.distanceRotate = 2;
        pivot.SetActive(true);

        GameObject cat = Prefab("Cat");
        cat.AddComponent<DefaultTargetScene>();
        VS_VC_Cat_ARController catController = cat.AddComponent<VS_VC_Cat_ARController>();
        catController.anim = cat.AddComponent<Animator>();
        catController.UIObjectRect = (RectTransform)Make("CatUI", cat.transform).AddComponent(typeof(RectTransform));
        GameObject bee = Prefab("Bee");
        RalsaroTargetScene ralsaro = bee.AddComponent<RalsaroTargetScene>();
        ralsaro.colBockMaterials = new[] { Mat("BeeWings"), Mat("BeeBody") };
        GameObject body = Make("Body", bee.transform);
        body.AddComponent<MeshRenderer>().sharedMaterials = ralsaro.colBockMaterials;
        body.AddComponent<SetRenderQueue>().texHolder = ralsaro;
        GameObject dog = Prefab("Dog");
        dog.AddComponent<DefaultTargetScene>();
        dog.AddComponent<BaseSceneController>();
        foreach (string name in new[] { "Cat", "Bee", "Dog" })
            w.pages[name] = AddPage(w, name, "Pages/" + name);
        return w;
    }

    static GameObject Prefab(string name)
    {
        GameObject p = Engine.Prefab(name);
        p.SetActive(false);
        p.AddComponent<MeshRenderer>().sharedMaterial = Mat(name + "Page");
        Resources.Register("Pages/" + name, p);
        return p;
    }

    /// <summary>A page target at PageAt under its own markers holder; the caller may still set where its prefab comes from.</summary>
    public static Page AddPage(World w, string name, string prefabPath)
    {
        GameObject holder = Make("Page" + name);
        holder.AddComponent<PageMarkersLostTimeHolder>();
        GameObject go = Make(name, holder.transform);
        go.SetActive(false);
        go.transform.position = PageAt;
        Page page = new Page { target = go.AddComponent<ImageTargetBehaviour>() };
        page.target.SetSize(new Vector2(29.7f, 21f));
        page.behaviour = go.AddComponent<TargetBehaviour>();
        Wire(page.behaviour, "objectWithTargetDetector", w.detector.gameObject);
        page.behaviour.prefabPath = prefabPath;
        page.behaviour.lookScript = w.look;
        go.SetActive(true);
        return page;
    }

    static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
    static string On(GameObject g) => g == null ? "gone" : g.activeSelf ? "on" : "off";

    public static string State(World w, Page p) =>
        $"scan {(w.detector.IsScanEnded() ? "ended" : "running")}, hints {On(w.help.firstStep)}/{On(w.help.secondStep)}, scene {On(p.Scene)}";

    /// <summary>Steps frames, printing the state whenever it changes, until the page's scene shows or time runs out.</summary>
    public static bool Scan(World w, Page p, float seconds, bool print = true)
    {
        string last = null;
        for (float end = Time.time + seconds; Time.time < end;)
        {
            Engine.Step();
            string s = State(w, p);
            if (print && s != last) Console.WriteLine($"  f{Engine.Frame} t={F(Time.time)}: {s}");
            last = s;
            if (p.Scene && p.Scene.activeSelf) return true;
        }
        return false;
    }

    public static void Run(string[] args)
    {
        float distance = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 40f;
        float tilt = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 0f;
        bool preview = args.Length > 2 && args[2] == "preview";
        World w = Build(distance, tilt, preview);
        Page cat = w.pages["Cat"], bee = w.pages["Bee"], dog = w.pages["Dog"];
        Engine.Step();
        Console.WriteLine($"page at {F(distance)}, device tilted {F(tilt)} deg, preview {(preview ? "on" : "off")}: {State(w, cat)}");
        Console.WriteLine("Cat page tracked:");
        cat.target.SetStatus(TrackableBehaviour.Status.TRACKED);
        if (!Scan(w, cat, 4f))
        {
            Console.WriteLine("the page is not scanned yet: it is too small, not wholly on screen or the device is tilted");
            return;
        }
        Texture2D tex = (Texture2D)cat.Texture;
        string png = Path.Combine(Application.persistentDataPath, "page-capture.png");
        File.WriteAllBytes(png, tex.EncodeToPNG());
        Console.WriteLine($"capture {tex.width}x{tex.height} written to {png}; its corners came from frame places (red, green):");
        foreach (var (x, y) in new[] { (0, 0), (tex.width - 1, 0), (tex.width - 1, tex.height - 1), (0, tex.height - 1) })
            Console.WriteLine($"  ({x},{y}) -> ({F(tex.GetPixel(x, y).r)}, {F(tex.GetPixel(x, y).g)})");
        VS_VC_Cat_ARController controller = cat.Scene.GetComponent<VS_VC_Cat_ARController>();
        Console.WriteLine($"scene {cat.Scene.name} under {cat.Scene.transform.parent.name}, material {cat.Scene.GetComponent<Renderer>().material.name}, " +
            $"animation {(controller.anim.enabled ? "on" : "off")}, CatUI {On(controller.UIObjectRect.gameObject)} under {controller.UIObjectRect.parent.name}");
        if (preview) { FreeLook(w, cat, args); return; }

        Console.WriteLine("lost:");
        cat.target.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        Engine.Step();
        Console.WriteLine($"  {State(w, cat)}, animation {(controller.anim.enabled ? "on" : "off")}, CatUI {On(controller.UIObjectRect.gameObject)}");
        Engine.Run(1f);
        Console.WriteLine("found again after 1 s:");
        cat.target.SetStatus(TrackableBehaviour.Status.TRACKED);
        Scan(w, cat, 1f);
        Console.WriteLine($"  same texture: {cat.Texture == tex}");
        cat.target.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        Engine.Run(4f);
        Console.WriteLine("lost again, found after 4 s:");
        cat.target.SetStatus(TrackableBehaviour.Status.TRACKED);
        Scan(w, cat, 3f);
        Console.WriteLine($"  same texture: {cat.Texture == tex}");
        Console.WriteLine("paused:");
        Engine.Pause(true);
        Engine.Step();
        Console.WriteLine($"  {State(w, cat)}, cancel button {On(w.getter.btnCancel.gameObject)}");
        Engine.Pause(false);
        Console.WriteLine("resumed:");
        Scan(w, cat, 3f);
        cat.target.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        foreach (Page p in new[] { bee, dog })
        {
            Console.WriteLine($"{p.target.name} page tracked:");
            p.target.SetStatus(TrackableBehaviour.Status.TRACKED);
            Scan(w, p, 3f, false);
            Console.WriteLine($"  {State(w, p)}");
            p.target.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
            Engine.Step();
        }
        Material[] wings = bee.Scene.GetComponent<RalsaroTargetScene>().colBockMaterials;
        Material[] own = bee.Scene.transform.GetChild(0).GetComponent<Renderer>().materials;
        Console.WriteLine($"Bee materials' texture: {wings[0].mainTexture?.width}x{wings[0].mainTexture?.height}; its body's own copies: queue {own[0].renderQueue}, " +
            $"same texture {own[1].mainTexture == wings[1].mainTexture}");
        Console.WriteLine($"Cat scene {On(cat.Scene)}, CatUI {On(controller.UIObjectRect ? controller.UIObjectRect.gameObject : null)}");
    }

    static void FreeLook(World w, Page cat, string[] args)
    {
        float dragX = args.Length > 3 ? float.Parse(args[3], CultureInfo.InvariantCulture) : 60f;
        float dragY = args.Length > 4 ? float.Parse(args[4], CultureInfo.InvariantCulture) : -40f;
        float pinch = args.Length > 5 ? float.Parse(args[5], CultureInfo.InvariantCulture) : 1.05f;
        Console.WriteLine("lost in preview:");
        cat.target.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        Transform pivot = w.look.transform, camera = w.freeCamera.transform;
        for (int i = 1; !w.look.isFinish && i < 600; i++)
        {
            bool wasOn = w.freeCamera.enabled;
            Engine.Step();
            if (i % 15 == 1 || w.freeCamera.enabled != wasOn || w.look.isFinish)
                Console.WriteLine($"  f{Engine.Frame}: pivot {pivot.position}, camera {camera.localPosition}, scene {On(cat.Scene)}, " +
                    $"cancel {On(w.getter.btnCancel.gameObject)}, CameraController {(w.freeCamera.enabled ? "on" : "off")}{(w.look.isFinish ? ", glide finished" : "")}");
        }
        Console.WriteLine($"drag ({F(dragX)}, {F(dragY)}):");
        w.gesture.Feed(1, new Vector2(dragX, dragY));
        for (int i = 0; i < 30; i++)
        {
            Engine.Step();
            if (i % 5 == 0 || i == 29) Console.WriteLine($"  pivot rotation {pivot.eulerAngles}, speeds ({F(w.freeCamera.orbitSpeedX)}, {F(w.freeCamera.orbitSpeedY)})");
        }
        Console.WriteLine($"pinch x{F(pinch)}:");
        w.gesture.Feed(2, Vector2.zero, pinch);
        Engine.Step();
        Console.WriteLine($"  dist {F(w.freeCamera.dist)}, camera {camera.localPosition}");
        Screen.orientation = ScreenOrientation.Portrait;
        Engine.Step();
        Console.WriteLine($"screen turned to portrait: dist {F(w.freeCamera.dist)}, camera {camera.localPosition}");
        Console.WriteLine("cancel clicked:");
        w.getter.btnCancel.onClick.Invoke();
        Engine.Step();
        Console.WriteLine($"  {State(w, cat)}, cancel {On(w.getter.btnCancel.gameObject)}, listeners {w.getter.btnCancel.onClick.ListenerCount}");
    }
}
