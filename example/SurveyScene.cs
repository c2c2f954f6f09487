/*
 * Builds the menu's survey button and the survey window in code. Opening the button activates the
 * window and prepares it, and each row of five stars reports taps to the controller. Run points
 * HTTPManager's proxy at the given URL, switches to Russian and sets the network status to
 * verified. If the survey button is still shown, it fills in the stars, the yes toggle and the
 * three texts, then taps Send. After that it steps frames until no HTTP request is running and
 * prints the window state, including the IsSurveyComplete preference, before and after.
 */
using System;
using System.Globalization;
using System.Threading;
using BestHTTP;
using I2.Loc;
using UnityEngine;
using static Program;
using UnityEngine.UI;

/// <summary>
/// The menu's survey button (SurveyButtonBehaviour) and the survey window (SurveyController), sent to the stand-in
/// server through HTTPManager's proxy.
/// `survey &lt;server url&gt; &lt;taste stars&gt; &lt;app stars&gt; &lt;yes|no&gt; [advantages] [disadvantages] [comment]`
/// </summary>
public static class SurveyScene
{
    public class World
    {
        public SurveyButtonBehaviour buttonBehaviour;
        public GameObject surveyButton, window;
        public SurveyController survey;
        public Button[] tastyStars, appStars;
        public Toggle yes;
        public Button send;

        /// <summary>Taps the menu's survey button: the window opens and is made ready.</summary>
        public void Open()
        {
            // Fires the listener added in Build, which activates the window before calling
            // PrepareToOpenSurvey.
            surveyButton.GetComponent<Button>().onClick.Invoke();
        }

        public string State()
        {
            // A closed window prints "window closed". An open window with its result layer on
            // prints the loading, success and error flags; otherwise it prints "no result".
            // IsSurveyComplete prints -1 when it was never stored.
            return "button " + (surveyButton.activeSelf ? "shown" : "hidden")
                + (!window.activeSelf ? " | window closed" : survey.resultLayer.activeSelf ? " | result: loading " + survey.loadingInfo.activeSelf + ", success "
                    + survey.successInfo.activeSelf + ", error " + survey.errorInfo.activeSelf : " | no result")
                + " | IsSurveyComplete " + SPlayerPrefs.GetInt("IsSurveyComplete", -1);
        }
    }

    public static World Build()
    {
        var w = new World();
        w.surveyButton = new GameObject("SurveyButton");
        Button open = w.surveyButton.AddComponent<Button>();
        GameObject menu = new GameObject("Menu");
        w.buttonBehaviour = menu.AddComponent<SurveyButtonBehaviour>();
        w.buttonBehaviour.surveyButton = w.surveyButton;
        // Subscribes the button behaviour to the localize event, so language changes reach it.
        LocalizationManager.OnLocalizeEvent += w.buttonBehaviour.LanguageWasChanged;

        w.window = new GameObject("SurveyWindow");
        // The window stays inactive until the survey button is tapped.
        w.window.SetActive(false);
        w.survey = w.window.AddComponent<SurveyController>();
        SurveyController s = w.survey;
        s.titleOfTastyStars = Child<Text>(w.window, "TasteTitle");
        s.titleOfAppStars = Child<Text>(w.window, "AppTitle");
        // Both titles start dark grey. Colour reports "red" only for exactly Color.red, and
        // anything else as "default".
        s.titleOfTastyStars.color = s.titleOfAppStars.color = new Color(0.2f, 0.2f, 0.2f);
        s.tastyStars = Stars(w.window, "Taste", out w.tastyStars, s.SetTastyStars);
        s.appStars = Stars(w.window, "App", out w.appStars, s.SetAppStars);
        s.plusText = Child<InputField>(w.window, "Advantages");
        s.minusText = Child<InputField>(w.window, "Disadvantages");
        s.commentText = Child<InputField>(w.window, "Comment");
        s.surveyButton = w.surveyButton;
        s.resultLayer = Child(w.window, "ResultLayer");
        s.loadingInfo = Child<Text>(s.resultLayer, "Loading").gameObject;
        s.successInfo = Child<Text>(s.resultLayer, "Success").gameObject;
        s.errorInfo = Child<Text>(s.resultLayer, "Error").gameObject;
        w.yes = Child<Toggle>(w.window, "YesToggle");
        w.yes.isOn = true;
        s.yesToogle = w.yes;
        w.send = Child<Button>(w.window, "Send");
        w.send.onClick.AddListener(s.SendSurvey);
        open.onClick.AddListener(() => { w.window.SetActive(true); s.PrepareToOpenSurvey(); });
        return w;
    }

    /// <summary>
    /// Makes five buttons, each with an inactive "Filled" child that Shown reads as the star's lit
    /// state. `touch` is declared inside the loop, so each lambda passes its own button's
    /// GameObject to onTap.
    /// </summary>
    static StarObject[] Stars(GameObject window, string name, out Button[] buttons, Action<GameObject> onTap)
    {
        var stars = new StarObject[5];
        buttons = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            Button touch = Child<Button>(window, name + "Star" + (i + 1));
            GameObject act = Child<Image>(touch.gameObject, "Filled").gameObject;
            act.SetActive(false);
            stars[i] = new StarObject { touchStar = touch.gameObject, actStar = act };
            touch.onClick.AddListener(() => onTap(touch.gameObject));
            buttons[i] = touch;
        }
        return stars;
    }

    /// <summary>Runs frames until every request sent has been answered on the frame loop.</summary>
    public static int WaitForReplies(int maxFrames = 1000)
    {
        int frames = 0;
        // Returns 0 without stepping when no request is running. If requests finish after k steps,
        // it returns k. If they never finish, it steps maxFrames times and, because of the
        // post-increment, returns maxFrames + 1.
        while (HTTPManager.RunningRequests > 0 && frames++ < maxFrames)
        {
            // The short sleep gives background network work time to progress between frames.
            Thread.Sleep(5);
            Engine.Step();
        }
        return frames;
    }

    static string Shown(StarObject[] stars)
    {
        string line = "";
        // Three lit stars out of five print "***..".
        foreach (StarObject star in stars) line += star.actStar.activeSelf ? "*" : ".";
        return line;
    }

    static string Colour(Text title)
    {
        return title.color == Color.red ? "red" : "default";
    }

    public static void Run(string[] args)
    {
        if (args.Length < 4)
        {
            Console.WriteLine("usage: survey <server url> <taste stars 0-5> <app stars 0-5> <yes|no> [advantages] [disadvantages] [comment]");
            return;
        }
        HTTPManager.Proxy = new HTTPProxy(new Uri(args[0]));
        // A star count of 0 taps nothing, and 1–5 tap the star at index count − 1. A count above
        // 5, or below 0, throws IndexOutOfRangeException when the star is tapped.
        int taste = int.Parse(args[1], CultureInfo.InvariantCulture), app = int.Parse(args[2], CultureInfo.InvariantCulture);
        LocalizationManager.CurrentLanguage = "Russian";
        World w = Build();
        // The first frame runs with the initial network status, which is printed before the status
        // is set to NetVerified below.
        Engine.Step();
        Console.WriteLine("language " + LocalizationManager.CurrentLanguageCode + ", network " + InternetReachabilityVerifier.Instance.status + ": " + w.State());
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        Console.WriteLine("network " + InternetReachabilityVerifier.Instance.status + ": " + w.State());
        // A hidden button after the network is verified is treated as a survey already sent, and
        // nothing is opened.
        if (!w.surveyButton.activeSelf)
        {
            Console.WriteLine("the survey was already sent (IsSurveyComplete); delete the data folder to send it again");
            return;
        }

        w.Open();
        Console.WriteLine("opened: taste " + Shown(w.survey.tastyStars) + ", app " + Shown(w.survey.appStars) + ", recommend " + w.survey.isYouReccomendIt);
        if (taste > 0) w.tastyStars[taste - 1].onClick.Invoke();
        if (app > 0) w.appStars[app - 1].onClick.Invoke();
        // The yes toggle starts on in Build. Any answer other than "yes" turns it off.
        w.yes.isOn = args[3] == "yes";
        w.survey.plusText.text = args.Length > 4 ? args[4] : "";
        w.survey.minusText.text = args.Length > 5 ? args[5] : "";
        w.survey.commentText.text = args.Length > 6 ? args[6] : "";
        Console.WriteLine("tapped: taste " + Shown(w.survey.tastyStars) + " (" + w.survey.tasteStarsCount + "), app " + Shown(w.survey.appStars)
            + " (" + w.survey.appStarsCount + "), recommend " + w.survey.isYouReccomendIt);

        w.send.onClick.Invoke();
        // Printed right after Send, so the running-request count shows whether a request was
        // started.
        Console.WriteLine("send: titles taste " + Colour(w.survey.titleOfTastyStars) + ", app " + Colour(w.survey.titleOfAppStars)
            + ", requests " + HTTPManager.RunningRequests + ": " + w.State());
        int frames = WaitForReplies();
        Console.WriteLine("after " + frames + " frames: " + w.State());
        // Ends the engine after the replies, so Run is the last thing this scene does.
        Engine.Quit();
    }
}
