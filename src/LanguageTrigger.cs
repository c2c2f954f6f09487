using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class LanguageTrigger : MonoBehaviour
{
    public string languageToSet; //код языка на которой он меняется
    public Image imagePlace; //ссылка на место для флага
    public LanguageStruct linkedLanguage;
    public LanguageController langController;

    // Пользователь нажал на переключение на другой язык!
    // Меняем язык через LanguageController!!!
    public void ChangeLanguage ()
    {
        // Sends the language last given to SetLanguageToTrigger, so the flag shown and the
        // language chosen always match.
        langController.ChangeLanguage(linkedLanguage);
    }

    // Устанавливаем триггеру параметры нового языка
    public void SetLanguageToTrigger (LanguageStruct languageToSet)
    {
        // Stored here because ChangeLanguage hands this value back to the controller.
        linkedLanguage = languageToSet;
        imagePlace.sprite = linkedLanguage.imageOfLanguage;
    }
}
