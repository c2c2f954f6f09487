/*
 * Lets the user pick the interface language through toggles, applies it to the localization
 * manager, and keeps the toggles and the visible books in step with it. Start only syncs the
 * toggles with the language already current. SetLanguage maps the chosen toggle's object name to a
 * language and sends an analytics event and a push tag. It then refreshes the books and the
 * toggles. SelectFirstLanguage stores a PlayerPrefs flag that SetLanguage reads to report whether
 * a choice was the first one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;
using I2.Loc;

/// <summary>
/// Localization controller.
/// </summary>
public class LocalizationController : MonoBehaviour 
{
	/// <summary>
	/// The RU ON.
	/// </summary>
	public Toggle RUS;

	/// <summary>
	/// The EN ON.
	/// </summary>
	public Toggle ENG;

    /// <summary>
    /// The HEB ON.
    /// </summary>
    public Toggle HEB;

	/// <summary>
	/// The CZH ON.
	/// </summary>
	public Toggle CZH;

    [Header("Start Screen Toogles")]
	public Toggle startRUS;
    public Toggle startENG;
    public Toggle startHEB;
	public Toggle startCZH;

    [Header("Book collection")]
    public BookInfo[] booksCollection;

    public GameObject firstLocalizationScreen;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start () 
	{
        ActivateCurrentToggle();
    }

    /// <summary>
    /// Callback sent when button "Select first language" is pressed.<br/>
    /// This button is on the FirstLocalizationScreen.<br/>
    /// Hide screen.
    /// </summary>
    public void SelectFirstLanguage()
    {
        // Unity's object truth test skips a screen that is unassigned or destroyed.
        if(firstLocalizationScreen)
            firstLocalizationScreen.SetActive(false);      

        // Any non-empty value marks the first choice as made. Save writes it out at once instead
        // of waiting for quit.
        PlayerPrefs.SetString("FirstLocalizationSelect", "OK");
        PlayerPrefs.Save();

    }

    /// <summary>
    /// Sets the language.
    /// </summary>
    /// <param name="selectedToggle">Selected toggle.</param>
    public void SetLanguage(Toggle selectedToggle)
	{
		// A toggle's change callback also fires when it turns off, and this guard ignores that
		// case.
		if (selectedToggle.isOn) {

            // The match uses the GameObject's name, so a toggle object with any other name selects
            // English.
            switch (selectedToggle.gameObject.name)
            {
                case "RUS":
                    LocalizationManager.CurrentLanguage = "Russian";
                    break;
                case "ENG":
                    LocalizationManager.CurrentLanguage = "English";
                    break;
                case "HEB":
                    LocalizationManager.CurrentLanguage = "Hebrew";
                     break;
                case "CZH":
                    LocalizationManager.CurrentLanguage = "Czech";
                    break;

                default:
                    LocalizationManager.CurrentLanguage= "English";
                    break;
            }

            string firstLocalizationSelect = PlayerPrefs.GetString("FirstLocalizationSelect", string.Empty);

            // The value is empty while SelectFirstLanguage has never run, because the key is then
            // absent and the empty default is returned.
            bool isFirstSelect = string.IsNullOrEmpty(firstLocalizationSelect);

            string eventName = "Select Language";
            Dictionary<string, object> eventDictionary = new Dictionary<string, object>();
            eventDictionary.Add("Language", LocalizationManager.CurrentLanguage);
            eventDictionary.Add("Is first select", isFirstSelect);
            Analytics.CustomEvent(eventName, eventDictionary);

            Singleton<PushNotificationsController>.Instance.SendTag("Selected language", LocalizationManager.CurrentLanguage);

            // Books are refreshed before the toggles, and both read the language that was just
            // set.
            ActivateCurrentBooks();
			ActivateCurrentToggle ();
		}
	}

	/// <summary>
	/// Activates the current toggle.
	/// </summary>
	void ActivateCurrentToggle()
	{
        Debug.Log(LocalizationManager.CurrentLanguage);
        // The current language's toggle is turned on; the toggle group turns the others off.
        switch (LocalizationManager.CurrentLanguage)
        {
            case "Russian":
                RUS.isOn = true;
                ENG.isOn = false;
                break;
            case "English":
                ENG.isOn = true;
                RUS.isOn = false;
                break;
            // Only RUS and ENG are switched off here. HEB and CZH are only ever set to true in
            // this switch.
            case "Hebrew":
                HEB.isOn = true;
                RUS.isOn = false;
                ENG.isOn = false;
                break;

            case "Czech":
                CZH.isOn = true;
                RUS.isOn = false;
                ENG.isOn = false;
                break;

            // Any unlisted language shows the English toggle as on.
            default:
                ENG.isOn = true;
                RUS.isOn = false;
                break;
        }

	}

    public void ActivateCurrentBooks()
    {
        // A book stays active only if its supportedLanguages flag for the current language is set.
        // For example, Czech with support.Cz false hides that book, and a language outside the
        // four hides every book.
        foreach (BookInfo book in booksCollection)
        {
            LanguageSupport support = book.supportedLanguages;
            book.gameObject.SetActive(LocalizationManager.CurrentLanguage == "Russian" && support.Ru
                || LocalizationManager.CurrentLanguage == "English" && support.En
                || LocalizationManager.CurrentLanguage == "Hebrew" && support.He
                || LocalizationManager.CurrentLanguage == "Czech" && support.Cz);
        }
    }
}
