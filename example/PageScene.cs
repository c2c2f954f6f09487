/*
 * Builds an AR page scene entirely in code, then drives it by setting page targets' tracking
 * status and stepping frames. Build places the AR camera at a chosen distance and tilt from PageAt
 * and gives it a synthetic camera frame. It wires the UI controllers and a preview free-look rig,
 * registers the Cat, Bee and Dog prefabs as resources, and adds one image target per page. Run
 * reads distance, tilt and preview from the arguments, calls Build, and uses Scan to print the
 * State line whenever it changes. Once the Cat scene shows, Run either hands over to FreeLook or
 * goes through losing and refinding the Cat, pausing, and showing the Bee and Dog pages.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using S = Vuforia.TrackableBehaviour.Status;

/// <summary>
/// The AR page: the AR camera looks down at a 29.7 x 21 page lying at PageAt; the camera frame's colours encode their
/// place in the frame (red = x, green = y). The host reports each page's tracking status as the tracker would.
/// `page [distance] [tilt degrees] [preview [drag x] [drag y] [pinch scale]]`
/// </summary>
public static class PageScene
{
    /// <summary>
    /// Every page target is put here, and Build places the AR camera relative to it, so changing
    /// this moves the camera and the pages together.
    /// </summary>
    public static readonly Vector3 PageAt = new Vector3(10, 0, 30);

    /// <summary>
    /// Holds the references Build creates, so Run, Scan and FreeLook can reach the same objects
    /// afterwards.
    /// </summary>
    public class World
    {
        public TargetDetector detector;
        public HelpController help;
        public ComponentGetter getter;
        public LookAtGameObject look;
        public CameraController freeCamera;
        public ScreenTransformGesture gesture;
        public Page cat, bee, dog;
    }

    /// <summary>
    /// Pairs the Vuforia image target with the TargetBehaviour added to the same GameObject in
    /// AddPage.
    /// </summary>
    public class Page
    {
        public ImageTargetBehaviour target;
        public TargetBehaviour behaviour;
        /// <summary>The page's scene once shown: it stays under the target, shown or hidden, until the cache drops it.</summary>
        public GameObject Scene => target.transform.childCount > 0 ? target.transform.GetChild(0).gameObject : null;
        /// <summary>
        /// Needs the scene to exist: Scene returns null before then, and this call would throw. Run
        /// reads it only after Scan has returned true.
        /// </summary>
        public Texture Texture => Scene.GetComponent<Renderer>().material.mainTexture;
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the new object's local transform unchanged, so
    /// a child starts at its parent's origin.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Each material gets a name so the printed output can tell which material a renderer ended up
    /// with.
    /// </summary>
    static Material Mat(string name, Texture tex = null) => new Material(Shader.Find("Unlit/Texture")) { name = name, mainTexture = tex };

    /// <summary>
    /// A tilt of 0 gives acceleration (0, 0, -1), a camera at PageAt + (0, 40, 0) and rotation
    /// Euler(90, 0, 0), which looks straight down. A tilt of 30 gives acceleration (0, -0.5,
    /// -0.866), a camera offset of (0, 34.64, -20) and Euler(60, 0, 0), whose forward vector (0,
    /// -0.866, 0.5) still points at PageAt. The camera therefore always faces the page from exactly
    /// `distance` away.
    /// </summary>
    public static World Build(float distance = 40f, float tilt = 0f, bool preview = false)
    {
        // The preview flag is written before any component exists, so it is already in PlayerPrefs
        // when the UI and page objects are created.
        PlayerPrefs.SetInt("EnablePreview", preview ? 1 : 0);
        World w = new World();
        float t = tilt * Mathf.Deg2Rad;
        Input.acceleration = new Vector3(0, -Mathf.Sin(t), -Mathf.Cos(t));
        GameObject cam = Make("ARCamera", null, "MainCamera");
        cam.transform.position = PageAt + new Vector3(0, distance * Mathf.Cos(t), -distance * Mathf.Sin(t));
        cam.transform.rotation = Quaternion.Euler(90 - tilt, 0, 0);
        cam.AddComponent<Camera>();
        // Each pixel stores its centre as a fraction of the frame: red = (x + 0.5) / 320 and green
        // = (y + 0.5) / 180. Pixel (0, 0) therefore reads about (0.002, 0.003) and pixel (319,
        // 179) about (0.998, 0.997).
        Texture2D frame = new Texture2D(320, 180);
        for (int y = 0; y < frame.height; y++)
            for (int x = 0; x < frame.width; x++)
                frame.SetPixel(x, y, new Color((x + 0.5f) / frame.width, (y + 0.5f) / frame.height, 0.5f));
        GameObject plane = Make("BackgroundPlane", cam.transform);
        // A 16 x 9 scale matches the frame's 320 x 180 aspect ratio, so the frame is not stretched
        // on the plane.
        plane.transform.localScale = new Vector3(16, 1, 9);
        plane.AddComponent<MeshRenderer>().sharedMaterial = Mat("CameraFrame", frame);
        GameObject bgCam = Make("BackgroundCamera", plane.transform);
        bgCam.AddComponent<Camera>().enabled = false;
        Make("RTTCamera", null, "RTTCamera").AddComponent<CameraImageAccess>().backgroundPlaneCamera = bgCam.AddComponent<BackgroundPlaneCameraScript>();
        w.detector = Make("TargetDetector", null, "TargetDetector").AddComponent<TargetDetector>();

        GameObject ui = Make("UI");
        // Unity delays a component's Awake on an inactive object until the object is activated.
        // Keeping UI inactive until every field below is assigned means the controllers start with
        // their references already set.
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
        // The pivot stays inactive for the same reason as the UI: the camera rig's references are
        // all assigned before its components wake.
        pivot.SetActive(false);
        w.look = pivot.AddComponent<LookAtGameObject>();
        w.look.enabled = false;
        GameObject free = Make("PreviewCamera", pivot.transform);
        w.gesture = free.AddComponent<ScreenTransformGesture>();
        w.freeCamera = free.AddComponent<CameraController>();
        w.freeCamera.ManipulationGesture = w.gesture;
        w.freeCamera.lookScript = w.look;
        // The starting dist of -60 lies between minDistance -30 and maxDistance -90.
        w.freeCamera.minDistance = -30;
        w.freeCamera.maxDistance = -90;
        w.look.cameraScript = w.freeCamera;
        w.look.cameraObj = free.AddComponent<Camera>();
        w.look.dist = -60;
        w.look.distanceFinish = 0.5f;
        w.look.distanceRotate = 2;
        pivot.SetActive(true);

        // Prefabs are registered under "Pages/<name>" before AddPage runs, and AddPage gives each
        // TargetBehaviour that same path.
        GameObject cat = Prefab("Cat");
        cat.AddComponent<DefaultTargetScene>();
        VS_VC_Cat_ARController catController = cat.AddComponent<VS_VC_Cat_ARController>();
        catController.anim = cat.AddComponent<Animator>();
        catController.UIObjectRect = (RectTransform)Make("CatUI", cat.transform).AddComponent(typeof(RectTransform));
        RalsaroTargetScene ralsaro = Prefab("Bee").AddComponent<RalsaroTargetScene>();
        // The Body renderer and the RalsaroTargetScene share this one material array. Run later
        // compares it with the body's per-renderer copies.
        ralsaro.colBockMaterials = new[] { Mat("BeeWings"), Mat("BeeBody") };
        GameObject body = Make("Body", ralsaro.transform);
        body.AddComponent<MeshRenderer>().sharedMaterials = ralsaro.colBockMaterials;
        body.AddComponent<SetRenderQueue>().texHolder = ralsaro;
        GameObject dog = Prefab("Dog");
        dog.AddComponent<DefaultTargetScene>();
        dog.AddComponent<BaseSceneController>();
        w.cat = AddPage(w, "Cat", "Pages/Cat");
        w.bee = AddPage(w, "Bee", "Pages/Bee");
        w.dog = AddPage(w, "Dog", "Pages/Dog");
        return w;
    }

    static GameObject Prefab(string name)
    {
        // Each prefab is deactivated, given a renderer whose material is named "<name>Page", and
        // registered under the resource path "Pages/<name>". Run prints that material name to show
        // which prefab the scene came from.
        GameObject p = Engine.Prefab(name);
        p.SetActive(false);
        p.AddComponent<MeshRenderer>().sharedMaterial = Mat(name + "Page");
        Resources.Register("Pages/" + name, p);
        return p;
    }

    /// <summary>A page target at PageAt under its own markers holder; the caller may then set where its prefab comes from.</summary>
    public static Page AddPage(World w, string name, string prefabPath)
    {
        // Each page gets its own holder carrying a PageMarkersLostTimeHolder, with the target
        // placed beneath it.
        GameObject holder = Make("Page" + name);
        holder.AddComponent<PageMarkersLostTimeHolder>();
        GameObject go = Make(name, holder.transform);
        // The target stays inactive while its fields are set, including the private one set by
        // reflection. It only wakes at the end of this method.
        go.SetActive(false);
        go.transform.position = PageAt;
        Page page = new Page { target = go.AddComponent<ImageTargetBehaviour>(), behaviour = go.AddComponent<TargetBehaviour>() };
        page.target.SetSize(new Vector2(29.7f, 21f));
        // Sets the non-public instance field through reflection. If TargetBehaviour had no such
        // field, GetField would return null and SetValue would throw.
        typeof(TargetBehaviour).GetField("objectWithTargetDetector", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page.behaviour, w.detector.gameObject);
        page.behaviour.prefabPath = prefabPath;
        page.behaviour.lookScript = w.look;
        go.SetActive(true);
        return page;
    }

    /// <summary>
    /// Shows at most two decimals with a dot, whatever the machine's culture: 0.5 prints "0.5", 2
    /// prints "2" and 1.234 prints "1.23".
    /// </summary>
    static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
    /// <summary>
    /// Argument 2 ("preview") is never passed to this method, so only distance, tilt, drag and
    /// pinch are parsed. Text that is not a number throws FormatException.
    /// </summary>
    static float Arg(string[] args, int i, float otherwise) => args.Length > i ? float.Parse(args[i], CultureInfo.InvariantCulture) : otherwise;
    /// <summary>
    /// Unity's == also treats a destroyed object as null, so a scene that has been dropped prints
    /// "gone".
    /// </summary>
    static string On(GameObject g) => g == null ? "gone" : g.activeSelf ? "on" : "off";

    public static string State(World w, Page p) =>
        $"scan {(w.detector.IsScanEnded() ? "ended" : "running")}, hints {On(w.help.firstStep)}/{On(w.help.secondStep)}, scene {On(p.Scene)}";

    /// <summary>Steps frames, printing the state whenever it changes, until the page's scene shows or time runs out.</summary>
    public static bool Scan(World w, Page p, float seconds, bool print = true)
    {
        // Because last starts as null, the first frame's state is always printed.
        string last = null;
        for (float end = Time.time + seconds; Time.time < end;)
        {
            Engine.Step();
            string s = State(w, p);
            if (print && s != last) Console.WriteLine($"  f{Engine.Frame} t={F(Time.time)}: {s}");
            last = s;
            // UnityEngine.Object converts to false when null or destroyed, so this returns as soon
            // as the scene exists and is active.
            if (p.Scene && p.Scene.activeSelf) return true;
        }
        return false;
    }

    public static void Run(string[] args)
    {
        bool preview = args.Length > 2 && args[2] == "preview";
        World w = Build(Arg(args, 0, 40f), Arg(args, 1, 0f), preview);
        Page cat = w.cat;
        // One frame runs before tracking starts, so the first printed state is the scene's own
        // starting state.
        Engine.Step();
        Console.WriteLine($"page at {F(Arg(args, 0, 40f))}, device tilted {F(Arg(args, 1, 0f))} deg, preview {preview}: {State(w, cat)}\nCat tracked:");
        cat.target.SetStatus(S.TRACKED);
        if (!Scan(w, cat, 4f))
        {
            Console.WriteLine("still scanning: the page is too small, not wholly on screen or the device is tilted");
            return;
        }
        // Writes the capture to a fixed file name in persistentDataPath, replacing any earlier
        // run's file.
        Texture2D tex = (Texture2D)cat.Texture;
        string png = Path.Combine(Application.persistentDataPath, "page-capture.png");
        File.WriteAllBytes(png, tex.EncodeToPNG());
        Console.Write($"capture {tex.width}x{tex.height} written to {png}; its corners came from these frame places (red, green):");
        // Corners go in texture order: bottom-left, bottom-right, top-right, top-left. Each
        // corner's red and green values give its source in the frame. For example, (0.25, 0.5)
        // came from about frame pixel (80, 90).
        foreach (var (x, y) in new[] { (0, 0), (tex.width - 1, 0), (tex.width - 1, tex.height - 1), (0, tex.height - 1) })
            Console.Write($" ({F(tex.GetPixel(x, y).r)}, {F(tex.GetPixel(x, y).g)})");
        VS_VC_Cat_ARController c = cat.Scene.GetComponent<VS_VC_Cat_ARController>();
        // A closure, so each call reads the current state. UIObjectRect is tested as a bool
        // because it may have been destroyed by then.
        Func<string> catState = () => $"animation {(c.anim.enabled ? "on" : "off")}, CatUI {On(c.UIObjectRect ? c.UIObjectRect.gameObject : null)}";
        Console.WriteLine($"\nscene {cat.Scene.name} under {cat.Scene.transform.parent.name}, material {cat.Scene.GetComponent<Renderer>().material.name}, " +
            $"{catState()} under {c.UIObjectRect.parent.name}");
        if (preview) { FreeLook(w, cat, args); return; }

        cat.target.SetStatus(S.NOT_FOUND);
        Engine.Step();
        Console.WriteLine($"lost: {State(w, cat)}, {catState()}");
        // After the 1 s round the page is lost again, so the 4 s round also starts from a lost
        // page. After the 4 s round the page stays tracked into the pause below. "same texture"
        // shows whether the first capture was reused.
        foreach (float after in new[] { 1f, 4f })
        {
            Engine.Run(after);
            Console.WriteLine($"found again after {after} s:");
            cat.target.SetStatus(S.TRACKED);
            Scan(w, cat, 3f);
            Console.WriteLine($"  same texture: {cat.Texture == tex}");
            if (after == 1f) cat.target.SetStatus(S.NOT_FOUND);
        }
        // The page is still tracked here. The pause lasts one frame and is printed together with
        // the cancel button's state.
        Engine.Pause(true);
        Engine.Step();
        Console.WriteLine($"paused: {State(w, cat)}, cancel button {On(w.getter.btnCancel.gameObject)}\nresumed:");
        Engine.Pause(false);
        Scan(w, cat, 3f);
        cat.target.SetStatus(S.NOT_FOUND);
        // Bee and Dog are each tracked, then lost and given one more frame, with per-frame
        // printing turned off.
        foreach (Page p in new[] { w.bee, w.dog })
        {
            Console.WriteLine($"{p.target.name} tracked:");
            p.target.SetStatus(S.TRACKED);
            Scan(w, p, 3f, false);
            p.target.SetStatus(S.NOT_FOUND);
            Engine.Step();
        }
        Material[] shared = w.bee.Scene.GetComponent<RalsaroTargetScene>().colBockMaterials;
        // Body was the Bee prefab's only child in Build, hence GetChild(0). Renderer.materials
        // returns the renderer's own material instances, so their queues and textures can be
        // compared with the shared array.
        Material[] own = w.bee.Scene.transform.GetChild(0).GetComponent<Renderer>().materials;
        Console.WriteLine($"Bee materials' texture {shared[0].mainTexture.width}x{shared[0].mainTexture.height}; its body's own copies: queues {own[0].renderQueue}/{own[1].renderQueue}, " +
            $"same texture {own[1].mainTexture == shared[1].mainTexture}\nCat scene {On(cat.Scene)}, {catState()}");
    }

    /// <summary>
    /// Shows the preview behaviour after the Cat page is lost. It watches the look glide for up to
    /// 599 frames, then feeds a drag, a pinch, a change to portrait orientation and a click on the
    /// cancel button, printing the camera state after each.
    /// </summary>
    static void FreeLook(World w, Page cat, string[] args)
    {
        Console.WriteLine("lost in preview:");
        cat.target.SetStatus(S.NOT_FOUND);
        Transform pivot = w.look.transform, camera = w.freeCamera.transform;
        for (int i = 1; !w.look.isFinish && i < 600; i++)
        {
            bool wasOn = w.freeCamera.enabled;
            Engine.Step();
            // Prints on frames 1, 16, 31 and so on, and also whenever CameraController is switched
            // on or off or the glide finishes.
            if (i % 15 == 1 || w.freeCamera.enabled != wasOn || w.look.isFinish)
                Console.WriteLine($"  f{Engine.Frame}: pivot {pivot.position}, camera {camera.localPosition}, scene {On(cat.Scene)}, " +
                    $"cancel {On(w.getter.btnCancel.gameObject)}, CameraController {(w.freeCamera.enabled ? "on" : "off")}{(w.look.isFinish ? ", glide finished" : "")}");
        }
        // The default drag is (60, -40). Arguments 3 and 4 override it.
        Vector2 drag = new Vector2(Arg(args, 3, 60f), Arg(args, 4, -40f));
        Console.WriteLine($"drag {drag}:");
        // The first argument to Feed is 1 for the drag here and 2 for the pinch below.
        w.gesture.Feed(1, drag);
        for (int i = 0; i < 30; i++)
        {
            Engine.Step();
            // Prints on steps 0, 5, …, 25, which is six lines for the 30 frames.
            if (i % 5 == 0) Console.WriteLine($"  pivot rotation {pivot.eulerAngles}, speeds ({F(w.freeCamera.orbitSpeedX)}, {F(w.freeCamera.orbitSpeedY)})");
        }
        float pinch = Arg(args, 5, 1.05f);
        w.gesture.Feed(2, Vector2.zero, pinch);
        Engine.Step();
        Console.WriteLine($"pinch x{F(pinch)}: dist {F(w.freeCamera.dist)}, camera {camera.localPosition}");
        // Turns the screen to portrait and steps one frame, then prints the dist and camera
        // position as they are after the turn.
        Screen.orientation = ScreenOrientation.Portrait;
        Engine.Step();
        Console.WriteLine($"screen turned to portrait: dist {F(w.freeCamera.dist)}, camera {camera.localPosition}\ncancel clicked:");
        w.getter.btnCancel.onClick.Invoke();
        Engine.Step();
        // Prints the listener count after the click, so the output shows what is still attached to
        // the cancel button.
        Console.WriteLine($"  {State(w, cat)}, cancel {On(w.getter.btnCancel.gameObject)}, listeners {w.getter.btnCancel.onClick.ListenerCount}");
    }
}
