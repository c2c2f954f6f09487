/*
 * Drives a butterfly animation on a tracked marker: the Animator and theme run only while tracking
 * holds, with the theme paused on loss. Each action hides the three buttons and sets one trigger;
 * ShowButtons restores them.
 */
using UnityEngine;

public class VS_VC_Butterfly_ARController : BaseSceneController
{
    public Animator anim;

    public GameObject coconButton;
    public GameObject flyButton;
    public GameObject magicDustButton;

    public ParticleSystem magigDustPS;
    public AudioSource mainThemeSource;

    public void ShowButtons()
    {
        coconButton.SetActive(true);
        flyButton.SetActive(true);
        magicDustButton.SetActive(true);
    }

    public void HideButtons()
    {
        coconButton.SetActive(false);
        flyButton.SetActive(false);
        magicDustButton.SetActive(false);
    }

    void Start ()
    {
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        //Play animation
        anim.enabled = true;

        // An unassigned theme source simply means no music.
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

    public void Action_Cocon()
    {
        // The buttons are hidden first so only one action is chosen at a time; nothing here shows
        // them again.
        HideButtons();
        anim.SetTrigger("t_Cocon");
    }

    public void Action_MagicDust()
    {
        HideButtons();
        anim.SetTrigger("t_MagicDust");
    }

    public void Action_Fly()
    {
        HideButtons();
        anim.SetTrigger("t_Fly");
    }

    /// <summary>
    /// Nothing in this class calls these particle controls.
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
