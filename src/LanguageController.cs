/*
 * Gives the current I2 Localization language to currentLanguageTrigger and the other languages of
 * availableLanguagesArray to otherLanguagesTriggers in array order. A trigger's selection switches
 * the language, redistributes the triggers, closes the window and has the survey button re-check
 * its visibility.
 */
using UnityEngine;
using I2.Loc;

public class LanguageController : MonoBehaviour
{
    public LanguageStruct[] availableLanguagesArray;
    public LanguageTrigger currentLanguageTrigger;
    public LanguageTrigger[] otherLanguagesTriggers;

    public GameObject languageSelectWindow;
    public SurveyButtonBehaviour surveyButtonBeh;

    // Use this for initialization
    void Start ()
    {
        PrepareTriggers();
    }

    void PrepareTriggers ()
    {
        string currentLanguage = LocalizationManager.CurrentLanguage;
        int cnt = 0;
        foreach (LanguageStruct aLang in availableLanguagesArray)
        {
            if (aLang.language == currentLanguage)
            {
                currentLanguageTrigger.SetLanguageToTrigger(aLang);
            }
            else
            {
                // With four languages and the current one at index 1, indices 0, 2 and 3 fill
                // slots 0, 1 and 2; fewer slots than non-current languages throws
                // IndexOutOfRangeException.
                otherLanguagesTriggers[cnt].SetLanguageToTrigger(aLang);
                cnt++;
            }
        }
    }

    // Вызывается триггером выбора языка
    public void ChangeLanguage (LanguageStruct selectedLanguage)
    {
        LocalizationManager.CurrentLanguage = selectedLanguage.language;
        PrepareTriggers();
        languageSelectWindow.SetActive(false);
        surveyButtonBeh.LanguageWasChanged();
    }
}
