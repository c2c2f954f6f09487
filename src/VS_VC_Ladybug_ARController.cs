/*
 * Drives a ladybug animation on a tracked marker: the Animator runs and the theme plays while
 * tracking holds, and both halt on loss. Each action hides all three buttons and sets one trigger,
 * and ShowButtons brings them back.
 */
using UnityEngine;

public class VS_VC_Ladybug_ARController : BaseSceneController
{
    public Animator anim;

    public GameObject dropButton;
    public GameObject flyButton;
    public GameObject jumpButton;

    public GameObject trailObject;
    public AudioSource mainThemeSource;

    public void ShowButtons()
    {
        dropButton.SetActive(true);
        flyButton.SetActive(true);
        jumpButton.SetActive(true);
    }

    public void HideButtons()
    {
        dropButton.SetActive(false);
        flyButton.SetActive(false);
        jumpButton.SetActive(false);
    }

    /// <summary>
    /// Neither trail toggle is called within this class.
    /// </summary>
    public void EnableTrail()
    {
        trailObject.SetActive(true);
    }

    public void DisableTrail()
    {
        trailObject.SetActive(false);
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

    public void Action_Drop()
    {
        // Hiding the buttons first keeps a second action from being chosen while this one plays;
        // nothing here shows them again.
        HideButtons();
        anim.SetTrigger("t_Drop");
    }

    public void Action_Jump()
    {
        HideButtons();
        anim.SetTrigger("t_Jump");
    }

    public void Action_Fly()
    {
        HideButtons();
        anim.SetTrigger("t_Fly");
    }
}
