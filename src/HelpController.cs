using UnityEngine;

/// <summary>
/// Scan hints: the first step while a page is searched for, the second while a seen page cannot be
/// scanned yet. Hidden while help is off in the player settings.
/// </summary>
public class HelpController : Singleton<HelpController>
{
    public GameObject firstStep;
    public GameObject secondStep;
    public bool isHelpOn = true;

    public void SetHelpState(bool aNewState)
    {
        isHelpOn = aNewState;
        if (!isHelpOn)
            HideHelp();
    }

    public void ShowFirstStep(bool force)
    {
        if (!isHelpOn && !force)
            return;
        firstStep.SetActive(true);
        secondStep.SetActive(false);
    }

    public void ShowSecondStep()
    {
        if (isHelpOn)
            secondStep.SetActive(true);
    }

    public void HideHelp()
    {
        firstStep.SetActive(false);
        secondStep.SetActive(false);
    }
}
