/*
 * Every time the object is enabled, the HorizontalScrollSnap on it returns to its first screen, so
 * a reopened pager starts at page 0.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

//Перемотка скроллинга страниц!!!
//Перемещается на первую страницу!!!
public class RewindPagedScrollList : MonoBehaviour
{
    private HorizontalScrollSnap horizontalScroll;
	// Use this for initialization
	void Awake ()
    {
        horizontalScroll = gameObject.GetComponent<HorizontalScrollSnap>();
	}

    void OnEnable()
    {
        if (horizontalScroll == null)
        {
            horizontalScroll = gameObject.GetComponent<HorizontalScrollSnap>();
        }
        // Objects without the component are left untouched.
        if (horizontalScroll != null)
        {
           horizontalScroll.GoToScreen(0);
        }
	}
}
