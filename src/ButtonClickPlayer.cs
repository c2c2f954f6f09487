/*
 * Plays clickSound as a one-shot through this object's AudioSource, which Awake caches before any
 * click arrives.
 */
using UnityEngine;

public class ButtonClickPlayer : MonoBehaviour 
{
    private AudioSource asForClick;
	public AudioClip clickSound;

	private void Awake ()
	{
        asForClick = GetComponent<AudioSource>();
	}
	
	public void PlayClickSound()
	{
        asForClick.PlayOneShot(clickSound);
	}
}
