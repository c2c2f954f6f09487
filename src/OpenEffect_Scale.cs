/*
 * Animates a UI element's scale with DOTween. OpenUIObject tweens to scaleOpenValue and plays an
 * optional sound, while CloseUIObject tweens to scaleCloseValue. Each call first kills both stored
 * tweens, so an open and a close never fight over the same RectTransform.
 */
using UnityEngine;
using DG.Tweening;

public class OpenEffect_Scale : MonoBehaviour
{
    private RectTransform rTransform;
    private Tweener openTweener;
    public float scaleOpenValue;
    public float openDuration;
    public Ease openEase;

    private Tweener closeTweener;
    public float scaleCloseValue;
    public float closeDuration;
    public Ease closeEase;

    public AudioSource asToOpen;

    public void Start()
    {
        if (rTransform == null)
        {
            rTransform = GetComponent<RectTransform>();
        }
    }

    public void OpenUIObject()
    {
        // The RectTransform is fetched here as well because this can be called before Start has
        // run.
        if (rTransform == null)
        {
            rTransform = GetComponent<RectTransform>();
        }

        if (closeTweener != null)
        {
            closeTweener.Kill();
        }
        
        if (openTweener != null)
        {
            openTweener.Kill();
        }

        openTweener = rTransform.DOScale(scaleOpenValue, openDuration).SetEase(openEase);
        openTweener.Play();
        // An unassigned AudioSource tests false, so the scale tween still runs without sound.
        if (asToOpen)
        {
            asToOpen.Play();
        }
    }

    public void CloseUIObject()
    {
        if (rTransform == null)
        {
            rTransform = GetComponent<RectTransform>();
        }

        if (closeTweener != null)
        {
            closeTweener.Kill();
        }

        if (openTweener != null)
        {
            openTweener.Kill();
        }

        closeTweener = rTransform.DOScale(scaleCloseValue, closeDuration).SetEase(closeEase);
        closeTweener.Play();
    }
}
