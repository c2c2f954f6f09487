/*
 * Drives the language selection UI. Toggles and flag buttons set LocalizationManager's language,
 * and the book list, flags and survey button follow it. Each change sends a Select Language
 * analytics event that records whether it came from the first-launch screen. Every test ends by
 * asserting that no exception was logged.
 */
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

public class LanguageTests : EngineTest
{
    [Fact]
    public void ToggleSetsLanguageSendsEventShowsBooksAndFirstScreenSavesFlag()
    {
        LanguageScene.World w = LanguageScene.Build();
        Engine.Step();
        // English starts selected; the toggles are ordered Russian, English, Hebrew, Czech.
        Assert.Equal("RUS=off ENG=on HEB=off CZH=off", LanguageScene.Toggles(w.toggles));

        // Switching a first-screen toggle also updates the main toggles, and the event is marked
        // as a first select.
        w.startToggles[3].isOn = true;
        Assert.Equal("Czech", LocalizationManager.CurrentLanguage);
        Assert.Equal("cs", LocalizationManager.CurrentLanguageCode);
        Assert.Equal("RUS=off ENG=off HEB=off CZH=on", LanguageScene.Toggles(w.toggles));
        Assert.Equal("Dinosaurs, Space", LanguageScene.Books(w));
        Assert.Equal("Select Language", Analytics.events.Last().name);
        Assert.Equal("Czech", Analytics.events.Last().data["Language"]);
        Assert.Equal(true, Analytics.events.Last().data["Is first select"]);

        // Confirming the first screen hides it and stores FirstLocalizationSelect as OK, so later
        // changes are no longer first selects.
        w.selectFirstButton.onClick.Invoke();
        Assert.False(w.localization.firstLocalizationScreen.activeSelf);
        Assert.Equal("OK", PlayerPrefs.GetString("FirstLocalizationSelect", ""));

        w.toggles[2].isOn = true;
        Assert.Equal("RUS=off ENG=off HEB=on CZH=off", LanguageScene.Toggles(w.toggles));
        Assert.Equal("Hebrew", Analytics.events.Last().data["Language"]);
        Assert.Equal(false, Analytics.events.Last().data["Is first select"]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LanguageWindowSwitchesToTheClickedFlagAndCloses()
    {
        LanguageScene.World w = LanguageScene.Build();
        Engine.Step();
        w.window.gameObject.SetActive(true);
        Engine.Step();
        // Flags lists the current flag before the bar and the rest after it. otherTriggers follows
        // that remaining list, so index 0 is Russian here, and index 2 is Czech once the order has
        // shifted.
        Assert.Equal("flag-en | flag-ru flag-he flag-cz", LanguageScene.Flags(w));
        // The survey button is hidden for English and Czech and shown for Russian.
        Assert.False(w.survey.surveyButton.activeSelf);

        w.otherTriggers[0].GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Russian", LocalizationManager.CurrentLanguage);
        Assert.Equal("flag-ru | flag-en flag-he flag-cz", LanguageScene.Flags(w));
        Assert.False(w.window.gameObject.activeSelf);
        Assert.True(w.survey.surveyButton.activeSelf);

        w.window.gameObject.SetActive(true);
        w.otherTriggers[2].GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Czech", LocalizationManager.CurrentLanguage);
        Assert.Equal("flag-cz | flag-en flag-ru flag-he", LanguageScene.Flags(w));
        Assert.False(w.survey.surveyButton.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ContentFollowsTheLanguageFromStart()
    {
        LanguageScene.World w = LanguageScene.Build();
        // The language is set before the first step, so start-up code has to pick it up rather
        // than only react to later changes.
        LocalizationManager.CurrentLanguage = "Hebrew";
        Engine.Step();
        Assert.False(w.enabler.objectToDisable.activeSelf);
        Assert.Equal("cover-he", LanguageScene.OpenPage(w));

        LocalizationManager.CurrentLanguage = "Russian";
        Assert.True(w.enabler.objectToDisable.activeSelf);
        Assert.Equal("cover-ru", LanguageScene.OpenPage(w));

        LocalizationManager.CurrentLanguage = "Czech";
        Assert.False(w.enabler.objectToDisable.activeSelf);
        // Once the Czech cover texture is cleared, OpenPage falls back to the English cover.
        w.textures[3] = null;
        Assert.Equal("cover-en", LanguageScene.OpenPage(w));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ToggleNamesPickLanguagesAndBooksFollowTheirFlags()
    {
        LanguageScene.World w = LanguageScene.Build();
        Engine.Step();
        string[] languages = { "Russian", "English", "Hebrew", "Czech" };
        string[] books = { "Dinosaurs, Fairy tales, Animals", "Dinosaurs, Animals, Space", "Dinosaurs, Animals", "Dinosaurs, Space" };
        for (int i = 0; i < 4; i++)
        {
            w.toggles[i].isOn = true;
            Assert.Equal(languages[i], LocalizationManager.CurrentLanguage);
            Assert.Equal(books[i], LanguageScene.Books(w));
        }

        int sent = Analytics.events.Count;
        // Turning the active toggle off changes neither the language nor the event count.
        w.toggles[3].isOn = false;
        Assert.Equal("Czech", LocalizationManager.CurrentLanguage);
        Assert.Equal(sent, Analytics.events.Count);

        // The language comes from the toggle's name, not its position: a toggle named Hebrew
        // selects English, and the toggles end up showing English.
        w.toggles[2].name = "Hebrew";
        w.toggles[2].isOn = true;
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.False(w.toggles[2].isOn);
        Assert.True(w.toggles[1].isOn);
        Assert.Empty(Engine.Exceptions);
    }
}
