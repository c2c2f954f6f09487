/*
 * Caches this object's Animator at start so a later call can switch it off.
 */
using UnityEngine;
public class AnimatorDisabler : MonoBehaviour
{
    private Animator animator;
    // Use this for initialization

    void Start ()
    {
        animator = GetComponent<Animator>();
    }

    public void DisableAnimator()
    {
        // Skips a missing or destroyed Animator, including calls made before Start runs.
        if (animator)
            animator.enabled = false;
    }
}
