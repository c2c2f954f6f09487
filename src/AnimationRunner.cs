using UnityEngine;
using DG.Tweening;

public class AnimationRunner : MonoBehaviour
{
    public Animator animator;
    public string[] toogleNames;

    private bool isAnimationStarted = true;

    public void RunAnimation()
    {
        // The int overload of Random.Range excludes the max, so the delay is 1 or 2 seconds.
        Invoke("StartRandomAnimation", Random.Range(1, 3));
    }

    private void StartRandomAnimation()
    {
        // Triggers fire only from the Idle state of layer 0, so a running animation is never cut.
        if (toogleNames.Length == 0 || !animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            return;
        }

        var toogleNamePosition = Random.Range(0, toogleNames.Length);

        animator.SetTrigger(toogleNames[toogleNamePosition]);
        isAnimationStarted = true;
    }
}
