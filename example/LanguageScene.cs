/*
 * Builds the language UI: two sets of four toggles bound to a LocalizationController and a
 * first-language screen with a Select button. It adds four books that each mark the languages they
 * support, and a closed language window whose current trigger and three other triggers show flags.
 * A survey button, a shared cover material with one texture per language and a shop button under a
 * LocalizationEnabler complete the scene. Run starts it, picks a language on the first-language
 * screen, presses Select, opens the window and clicks the first other flag. After each step it
 * prints the current language, toggles, shown books, flags and the language-dependent content.
 */
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;
using static Program;
using UnityEngine.UI;

/// <summary>
/// Language scene: the settings toggles and the first-language screen (LocalizationController with its books),
/// the language window with flags (LanguageController, LanguageTrigger), and content per language
/// (ChangeMaterialTexture on a page that is opened, LocalizationEnabler on the shop button).
/// `dotnet run --project example -- language [RUS|ENG|HEB|CZH]`
/// </summary>
public static class LanguageScene
{
    /// <summary>
    /// Toggle order is Russian, English, Hebrew, Czech. Every toggle set and the argument index use
    /// it, and index 1 is English.
    /// </summary>
    public static readonly string[] ToggleNames = { "RUS", "ENG", "HEB", "CZH" };
    /// <summary>
    /// The window's languages and the suffixes follow a different order, English first, so
    /// textures[0] is the English cover and textures[1] the Russian one.
    /// </summary>
    static readonly string[] languages = { "English", "Russian", "Hebrew", "Czech" };
    static readonly string[] suffixes = { "en", "ru", "he", "cz" };

    public class World
    {
        public LocalizationController localization;
        public Toggle[] toggles;
        public Toggle[] startToggles;
        public Button selectFirstButton;
        public LanguageController window;
        public LanguageTrigger[] otherTriggers;
        public SurveyButtonBehaviour survey;
        public Material material;
        public Texture[] textures;
        public LocalizationEnabler enabler;
    }

    /// <summary>Builds the scene as the editor would have saved it: English toggle on, window closed, net verified.</summary>
    public static World Build()
    {
        World w = new World();
        new GameObject("PushNotifications").AddComponent<PushNotificationsController>();
        w.localization = new GameObject("Localization").AddComponent<LocalizationController>();
        // The settings set starts with English on; the start set below starts with all toggles
        // off.
        w.toggles = ToggleSet("Settings", w.localization, true);
        w.localization.RUS = w.toggles[0];
        w.localization.ENG = w.toggles[1];
        w.localization.HEB = w.toggles[2];
        w.localization.CZH = w.toggles[3];

        GameObject first = new GameObject("FirstLocalizationScreen");
        w.localization.firstLocalizationScreen = first;
        w.startToggles = ToggleSet("FirstLocalizationScreen/Toggles", w.localization, false);
        w.localization.startRUS = w.startToggles[0];
        w.localization.startENG = w.startToggles[1];
        w.localization.startHEB = w.startToggles[2];
        w.localization.startCZH = w.startToggles[3];
        w.selectFirstButton = Child(first, "Select").AddComponent<Button>();
        w.selectFirstButton.onClick.AddListener(w.localization.SelectFirstLanguage);

        // The flags of each book give Russian, English, Hebrew and Czech support in that order.
        // Books prints only books whose objects are active, which shows which books the controller
        // leaves on.
        w.localization.booksCollection = new[]
        {
            Book("Dinosaurs", true, true, true, true),
            Book("Fairy tales", true, false, false, false),
            Book("Animals", true, true, true, false),
            Book("Space", false, true, false, true),
        };

        w.survey = new GameObject("Survey").AddComponent<SurveyButtonBehaviour>();
        w.survey.surveyButton = new GameObject("SurveyButton");
        // The survey and window components start with the network marked verified.
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;

        GameObject windowObject = new GameObject("LanguageWindow");
        // The window starts closed. Run opens it by activating this object, which is also its
        // languageSelectWindow.
        windowObject.SetActive(false);
        w.window = windowObject.AddComponent<LanguageController>();
        w.window.languageSelectWindow = windowObject;
        w.window.surveyButtonBeh = w.survey;
        // There is one entry per language, in the languages order, each with a one-pixel flag
        // sprite over a texture named by its suffix.
        w.window.availableLanguagesArray = languages.Select((l, i) => new LanguageStruct
        {
            language = l,
            imageOfLanguage = Sprite.Create(new Texture2D(1, 1) { name = "flag-" + suffixes[i] }, new Rect(0, 0, 1, 1), Vector2.zero),
        }).ToArray();
        w.window.currentLanguageTrigger = Trigger(w.window, "Current");
        // The same three triggers are kept in World so Run and Flags can read and click them.
        w.otherTriggers = w.window.otherLanguagesTriggers = new[] { Trigger(w.window, "Other1"), Trigger(w.window, "Other2"), Trigger(w.window, "Other3") };

        w.material = new Material(Shader.Find("Unlit/Texture")) { name = "cover" };
        w.textures = suffixes.Select(c => (Texture)new Texture2D(1, 1) { name = "cover-" + c }).ToArray();
        w.enabler = new GameObject("ShopEnabler").AddComponent<LocalizationEnabler>();
        w.enabler.objectToDisable = new GameObject("ShopButton");
        w.enabler.isDisable_He = true;
        // Only isDisable_He and isDisable_CZ are set on the enabler.
        w.enabler.isDisable_CZ = true;
        return w;
    }

    /// <summary>Four toggles named as the controller expects, in one toggle group: turning one on turns the others off.</summary>
    static Toggle[] ToggleSet(string parent, LocalizationController controller, bool englishOn)
    {
        GameObject group = new GameObject(parent);
        ToggleGroup toggleGroup = group.AddComponent<ToggleGroup>();
        Toggle[] set = ToggleNames.Select(n => Child(group, n).AddComponent<Toggle>()).ToArray();
        // English is set before the group and listeners are attached, so building the set makes no
        // SetLanguage call.
        set[1].isOn = englishOn;
        foreach (Toggle toggle in set)
        {
            toggle.group = toggleGroup;
            // Each listener passes its own toggle, because foreach gives each iteration its own
            // variable. It fires on both on and off changes.
            toggle.onValueChanged.AddListener(on => controller.SetLanguage(toggle));
        }
        return set;
    }

    static BookInfo Book(string id, bool ru, bool en, bool he, bool cz)
    {
        BookInfo book = new GameObject(id).AddComponent<BookInfo>();
        book.bookID = id;
        book.supportedLanguages = new LanguageSupport { Ru = ru, En = en, He = he, Cz = cz };
        return book;
    }

    static LanguageTrigger Trigger(LanguageController controller, string name)
    {
        GameObject go = Child(controller.gameObject, name);
        LanguageTrigger trigger = go.AddComponent<LanguageTrigger>();
        // Flags reads the sprite name from this Image.
        trigger.imagePlace = go.AddComponent<Image>();
        trigger.langController = controller;
        // A click on the trigger's Button runs ChangeLanguage; Run takes this path by invoking
        // onClick.
        go.AddComponent<Button>().onClick.AddListener(trigger.ChangeLanguage);
        return trigger;
    }

    /// <summary>Opens a page whose ChangeMaterialTexture sets the cover at Start; returns the cover's texture name.</summary>
    public static string OpenPage(World w)
    {
        GameObject page = new GameObject("Page");
        ChangeMaterialTexture change = page.AddComponent<ChangeMaterialTexture>();
        change.localizationMaterial = w.material;
        // Textures are indexed in the suffixes order, so Russian takes index 1 and English index
        // 0.
        change.ruTexture = w.textures[1];
        change.enTexture = w.textures[0];
        change.heTexture = w.textures[2];
        change.czTexture = w.textures[3];
        // One frame runs the new component before the page is destroyed, and the following frame
        // completes the destroy. Every call therefore starts with a fresh component on the shared
        // material.
        Engine.Step();
        UnityEngine.Object.Destroy(page);
        Engine.Step();
        // The material is shared and never reset, so the name left by the last page counts. "none"
        // appears only while no texture has been set.
        return w.material.mainTexture ? w.material.mainTexture.name : "none";
    }

    static string Shown(GameObject go) { return go.activeSelf ? "shown" : "hidden"; }

    public static string Toggles(Toggle[] set) { return string.Join(" ", set.Select(t => t.name + "=" + (t.isOn ? "on" : "off"))); }

    public static string Books(World w)
    {
        // Only books whose objects are active are listed, in booksCollection order.
        return string.Join(", ", w.localization.booksCollection.Where(b => b.gameObject.activeSelf).Select(b => b.bookID));
    }

    public static string Flags(World w)
    {
        return w.window.currentLanguageTrigger.imagePlace.sprite.name + " | " + string.Join(" ", w.otherTriggers.Select(t => t.imagePlace.sprite.name));
    }

    static void PrintLanguage(World w)
    {
        Console.WriteLine("language: " + LocalizationManager.CurrentLanguage + " (" + LocalizationManager.CurrentLanguageCode + "), shareText: " + ScriptLocalization.Get("shareText"));
    }

    static void PrintContent(World w)
    {
        Console.WriteLine("page opened, cover texture: " + OpenPage(w) + "; shop button: " + Shown(w.enabler.objectToDisable));
    }

    public static void Run(string[] args)
    {
        // Russian is picked when no argument is given. Case is ignored, so "heb" works.
        string pick = args.Length > 0 ? args[0].ToUpperInvariant() : "RUS";
        if (Array.IndexOf(ToggleNames, pick) < 0)
        {
            Console.WriteLine("usage: language [RUS|ENG|HEB|CZH]");
            return;
        }
        World w = Build();
        // A frame after Build lets the components start before the first printout.
        Engine.Step();
        Console.WriteLine("-- frame " + Engine.Frame + ": scene started");
        PrintLanguage(w);
        Console.WriteLine("settings toggles: " + Toggles(w.toggles));
        Console.WriteLine("first-language screen: " + Shown(w.localization.firstLocalizationScreen) + "; books shown: " + Books(w));
        PrintContent(w);

        Console.WriteLine("-- first-language screen: click " + pick);
        // Turning the picked start toggle on fires its listener, which calls SetLanguage with that
        // toggle.
        w.startToggles[Array.IndexOf(ToggleNames, pick)].isOn = true;
        Engine.Step();
        PrintLanguage(w);
        Console.WriteLine("settings toggles: " + Toggles(w.toggles) + "; start toggles: " + Toggles(w.startToggles));
        Console.WriteLine("books shown: " + Books(w));
        PrintContent(w);

        Console.WriteLine("-- click Select");
        w.selectFirstButton.onClick.Invoke();
        Engine.Step();
        Console.WriteLine("first-language screen: " + Shown(w.localization.firstLocalizationScreen) + "; saved flag: " + PlayerPrefs.GetString("FirstLocalizationSelect", "(none)"));

        Console.WriteLine("-- open the language window");
        // Activating the object opens the window, and the next frame lets its components fill in
        // the flags.
        w.window.gameObject.SetActive(true);
        Engine.Step();
        Console.WriteLine("flags (current | others): " + Flags(w) + "; window: " + Shown(w.window.gameObject));

        // linkedLanguage is read before the click, so the printed name is the language the first
        // other flag links to at that moment.
        Console.WriteLine("-- click the first other flag: " + w.otherTriggers[0].linkedLanguage.language);
        w.otherTriggers[0].GetComponent<Button>().onClick.Invoke();
        Engine.Step();
        PrintLanguage(w);
        Console.WriteLine("flags (current | others): " + Flags(w) + "; window: " + Shown(w.window.gameObject));
        Console.WriteLine("survey button: " + Shown(w.survey.surveyButton));
        PrintContent(w);
    }
}
