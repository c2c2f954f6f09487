/*
 * Drives a bee animation on a tracked marker: tracking found enables the Animator and plays the
 * theme, tracking lost disables it and pauses the theme. Each action hides all three buttons and
 * sets one trigger, and ShowButtons brings them back.
 */
using UnityEngine;

public class VS_VC_Bee_ARController : BaseSceneController
{
    public Animator anim;

    public GameObject trickButton;
    public GameObject flyButton;
    public GameObject sitOnFlowerButton;

    public GameObject trailObject;
    public AudioSource mainThemeSource;

    public void ShowButtons()
    {
        trickButton.SetActive(true);
        flyButton.SetActive(true);
        sitOnFlowerButton.SetActive(true);
    }

    public void HideButtons()
    {
        trickButton.SetActive(false);
        flyButton.SetActive(false);
        sitOnFlowerButton.SetActive(false);
    }

    void Start ()
    {
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        //Play animation
        anim.enabled = true;
        
        // mainThemeSource may be left unassigned, in which case audio is skipped.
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

    public void Action_Trick()
    {
        // Hiding the buttons before the trigger keeps a second action from being chosen while this
        // one plays; this class never shows them again itself.
        HideButtons();
        anim.SetTrigger("t_Trick");
    }

    public void Action_SitOnFlower()
    {
        HideButtons();
        anim.SetTrigger("t_SitOnFlower");
    }

    public void Action_Fly()
    {
        HideButtons();
        anim.SetTrigger("t_Fly");
    }

    /// <summary>
    /// Neither trail toggle is called inside this class.
    /// </summary>
    public void EnableTrail()
    {
        trailObject.SetActive(true);
    }

    public void DisableTrail()
    {
        trailObject.SetActive(false);
    }

    
}
