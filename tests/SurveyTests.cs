/*
 * Drives the survey scene end to end against a local ServerApp that each test starts in its
 * constructor and stops in Dispose. BestHTTP's global proxy points at that server, so the survey
 * post lands in server.Surveys. Tests build the scene through SurveyScene and change language and
 * reachability to toggle the survey button. They then click stars and the send button and call
 * SurveyScene.WaitForReplies before checking the loading, success and error layers and the
 * IsSurveyComplete preference.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BestHTTP;
using I2.Loc;
using UnityEngine;
using Xunit;

public class SurveyTests : EngineTest
{
    readonly ServerApp server;

    public SurveyTests()
    {
        server = ServerApp.Start(0, dataPath);
        // Setting the proxy sends BestHTTP requests to this server; a test that assigns
        // HTTPManager.Proxy again replaces it for the rest of that test.
        HTTPManager.Proxy = new HTTPProxy(new Uri(server.Url));
    }

    public override void Dispose()
    {
        server.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// Sets the two conditions the survey button needs, Russian as the language and a verified
    /// network, before building. It then runs one engine step and opens the form, so each form test
    /// starts from a shown, freshly opened survey.
    /// </summary>
    static SurveyScene.World Open()
    {
        LocalizationManager.CurrentLanguage = "Russian";
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        SurveyScene.World w = SurveyScene.Build();
        Engine.Step();
        w.Open();
        return w;
    }

    [Fact]
    public void ButtonShowsOnlyWhileDueAndFollowsNetworkAndLanguage()
    {
        SurveyScene.World w = SurveyScene.Build();
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        Engine.Step();
        // After one step the button is still hidden because the language is not yet Russian; the
        // next assertions show each change to language or reachability updates the button at once,
        // with no further step.
        Assert.False(w.surveyButton.activeSelf);
        LocalizationManager.CurrentLanguage = "Russian";
        Assert.True(w.surveyButton.activeSelf);
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.Offline;
        Assert.False(w.surveyButton.activeSelf);
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        Assert.True(w.surveyButton.activeSelf);
        // Storing the completion key, even with 0, and then raising a language change is expected
        // to hide the button.
        SPlayerPrefs.SetInt("IsSurveyComplete", 0);
        LocalizationManager.CurrentLanguage = "Russian";
        Assert.False(w.surveyButton.activeSelf);

        // Saving the preferences and resetting the engine checks that the stored key still hides
        // the button when the scene is rebuilt with both conditions met.
        PlayerPrefs.Save();
        Engine.Reset(dataPath);
        LocalizationManager.CurrentLanguage = "Russian";
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        w = SurveyScene.Build();
        Engine.Step();
        Assert.False(w.surveyButton.activeSelf);
    }

    [Fact]
    public void FormRatesThenPostsTheSixFieldsAndShowsSuccess()
    {
        SurveyScene.World w = Open();
        SurveyController s = w.survey;
        // Star buttons are zero-based, so index 2 gives a rating of 3 and lights the first three
        // stars.
        w.tastyStars[2].onClick.Invoke();
        Assert.Equal(3, s.tasteStarsCount);
        Assert.Equal(new[] { true, true, true, false, false }, Array.ConvertAll(s.tastyStars, x => x.actStar.activeSelf));
        s.plusText.text = "crisp";
        w.yes.isOn = false;
        // Opening again resets the form: rating 0, empty advantages text, the recommend toggle
        // back on and no lit stars.
        w.Open();
        Assert.Equal(0, s.tasteStarsCount);
        Assert.Equal("", s.plusText.text);
        Assert.True(w.yes.isOn && s.isYouReccomendIt);
        Assert.DoesNotContain(s.tastyStars, x => x.actStar.activeSelf);

        // With a taste rating but no app rating, send marks only the app-stars title red, keeps
        // the result layer hidden and starts no request.
        w.tastyStars[3].onClick.Invoke();
        w.send.onClick.Invoke();
        Assert.Equal(Color.red, s.titleOfAppStars.color);
        Assert.NotEqual(Color.red, s.titleOfTastyStars.color);
        Assert.False(s.resultLayer.activeSelf);
        Assert.Equal(0, HTTPManager.RunningRequests);

        w.appStars[1].onClick.Invoke();
        Assert.NotEqual(Color.red, s.titleOfAppStars.color);
        // Turning the toggle off clears isYouReccomendIt, which is posted as "0" below.
        w.yes.isOn = false;
        Assert.False(s.isYouReccomendIt);
        s.plusText.text = "crisp";
        s.minusText.text = "small pack";
        s.commentText.text = "more dinos";
        w.send.onClick.Invoke();
        // A valid send shows the result layer with the loading indicator while the request runs.
        Assert.True(s.loadingInfo.activeSelf && s.resultLayer.activeSelf);
        Assert.False(s.successInfo.activeSelf);

        // After the reply, success shows, the button hides, IsSurveyComplete becomes 1 and one
        // post arrives with six string fields; star indexes 3 and 1 become 4 and 2 points.
        SurveyScene.WaitForReplies();
        Assert.False(s.loadingInfo.activeSelf);
        Assert.True(s.successInfo.activeSelf);
        Assert.False(w.surveyButton.activeSelf);
        Assert.Equal(1, SPlayerPrefs.GetInt("IsSurveyComplete", -1));
        Assert.Equal(new Dictionary<string, string>
        {
            { "tastePoints", "4" }, { "appPoints", "2" }, { "advantages", "crisp" }, { "disadvantages", "small pack" },
            { "comments", "more dinos" }, { "isReccomendToOther", "0" },
        }, Assert.Single(server.Surveys));
    }

    [Fact]
    public void ErrorShowsAtOnceWithoutNetworkAndAfterAFailedPost()
    {
        SurveyScene.World w = Open();
        SurveyController s = w.survey;
        // With full ratings but an offline status, send shows the error at once and never starts a
        // request.
        w.tastyStars[4].onClick.Invoke();
        w.appStars[4].onClick.Invoke();
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.Offline;
        w.send.onClick.Invoke();
        Assert.True(s.resultLayer.activeSelf && s.errorInfo.activeSelf);
        Assert.Equal(0, HTTPManager.RunningRequests);

        string down;
        // Starting and disposing a second server leaves a URL that nothing listens on any more, so
        // the next post fails to connect.
        using (ServerApp stopped = ServerApp.Start(0, dataPath)) down = stopped.Url;
        HTTPManager.Proxy = new HTTPProxy(new Uri(down));
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        w.send.onClick.Invoke();
        // Loading shows and the error hides while that request is pending; afterwards the error
        // returns, the completion key stays unset at its -1 default and the main server received
        // nothing.
        Assert.True(s.loadingInfo.activeSelf);
        Assert.False(s.errorInfo.activeSelf);
        SurveyScene.WaitForReplies();
        Assert.False(s.loadingInfo.activeSelf);
        Assert.True(s.errorInfo.activeSelf);
        Assert.False(s.successInfo.activeSelf);
        Assert.Equal(-1, SPlayerPrefs.GetInt("IsSurveyComplete", -1));
        Assert.Empty(server.Surveys);

        // A raw listener on port 0 gets a free port from the system and answers the next request
        // with an HTTP 500, checking that a server error ends like a failed connection.
        TcpListener failing = new TcpListener(IPAddress.Loopback, 0);
        failing.Start();
        Thread answer = new Thread(() =>
        {
            using (TcpClient client = failing.AcceptTcpClient())
            {
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 500 Internal Server Error\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                // The reply is written only after request bytes arrive; a read of 0 means the
                // client closed first, and then nothing is sent.
                if (client.GetStream().Read(new byte[65536], 0, 65536) > 0)
                    client.GetStream().Write(reply, 0, reply.Length);
            }
        });
        answer.Start();
        HTTPManager.Proxy = new HTTPProxy(new Uri("http://127.0.0.1:" + ((IPEndPoint)failing.LocalEndpoint).Port));
        w.send.onClick.Invoke();
        SurveyScene.WaitForReplies();
        // Joining the thread before stopping the listener ensures the reply was written and the
        // client socket closed.
        answer.Join();
        failing.Stop();
        Assert.True(s.errorInfo.activeSelf);
        Assert.False(s.successInfo.activeSelf || s.loadingInfo.activeSelf);
        Assert.Equal(-1, SPlayerPrefs.GetInt("IsSurveyComplete", -1));
    }
}
