/*
 * Shows the survey button only while the survey is not yet complete, reachability is NetVerified
 * and the current language code is "ru". This check runs at Start, on each reachability change
 * through the subscribed delegate, and when LanguageController reports a language switch.
 */
using UnityEngine;

public class SurveyButtonBehaviour : MonoBehaviour
{
    public GameObject surveyButton;

    // Use this for initialization
    void Start ()
    {
        // A stored value of 0 or more means the survey is complete. Only with the -1 fallback does
        // the button depend on network and language, and only then is the reachability handler
        // subscribed.
        if (SPlayerPrefs.GetInt("IsSurveyComplete", -1) >= 0)
        {
            surveyButton.SetActive(false);
        }
        else
        {
            InternetReachabilityVerifier.Instance.statusChangedDelegate += NetStatusWasChanged;
            surveyButton.SetActive(InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified && I2.Loc.LocalizationManager.CurrentLanguageCode == "ru");
        }	
	}

    void OnDisable()
    {
        InternetReachabilityVerifier.Instance.statusChangedDelegate -= NetStatusWasChanged;
    }

    private void NetStatusWasChanged (InternetReachabilityVerifier.Status newStatus)
    {
        if (SPlayerPrefs.GetInt("IsSurveyComplete", -1) >= 0)
        {
            surveyButton.SetActive(false);
        }
        else
        {
            surveyButton.SetActive(InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified && I2.Loc.LocalizationManager.CurrentLanguageCode == "ru");
        }
    }

    public void LanguageWasChanged ()
    {
        if (SPlayerPrefs.GetInt("IsSurveyComplete", -1) >= 0)
        {
            surveyButton.SetActive(false);
        }
        else
        {
            surveyButton.SetActive(InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified && I2.Loc.LocalizationManager.CurrentLanguageCode == "ru");
        }
    }

}
