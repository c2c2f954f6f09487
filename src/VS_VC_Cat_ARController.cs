/*
 * Drives a cat animation on a tracked marker: tracking found enables the Animator and plays the
 * theme, tracking lost disables it and pauses the theme. Each action hides the three buttons and
 * fires one trigger; ShowButtons restores them.
 */
using UnityEngine;

public class VS_VC_Cat_ARController : BaseSceneController
{
    public Animator anim;

    public GameObject clewButton;
    public GameObject tailButton;
    public GameObject washingButton;

    public ParticleSystem magigDustPS;
    public AudioSource mainThemeSource;

    public void ShowButtons()
    {
        clewButton.SetActive(true);
        tailButton.SetActive(true);
        washingButton.SetActive(true);
    }

    public void HideButtons()
    {
        clewButton.SetActive(false);
        tailButton.SetActive(false);
        washingButton.SetActive(false);
    }

    void Start ()
    {
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        //Play animation
        anim.enabled = true;

        // With no theme source assigned, audio is skipped.
        if (mainThemeSource)
        {
            mainThemeSource.Play();
        }
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        //Stop animation
        anim.enabled = false;

        if (mainThemeSource)
        {
            mainThemeSource.Pause();
        }
    }

    public override void Update()
    {
        base.Update();

    }

    public void Action_Clew()
    {
        // Buttons are hidden before the trigger so only one action is chosen at a time; this class
        // does not show them again.
        HideButtons();
        anim.SetTrigger("t_Clew");
    }

    public void Action_Tail()
    {
        HideButtons();
        anim.SetTrigger("t_Tail");
    }

    public void Action_Washing()
    {
        HideButtons();
        anim.SetTrigger("t_Washing");
    }

    /// <summary>
    /// These particle controls are never called within this class.
    /// </summary>
    public void PlayDustPS()
    {
        magigDustPS.Play();
    }

    public void StopDustPS()
    {
        magigDustPS.Stop();
    }
}
