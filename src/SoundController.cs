/*
 * Plays one speech clip as a toggle and ducks other audio while it plays. Start makes the source
 * ignore the listener volume, so dropping AudioListener.volume to 0.1 during speech quiets other
 * sounds but not the speech. PlaySpeech switches between playing and pausing through isPlayed.
 * StopSpeech, PauseSpeech and Update, when the clip finishes, each restore the effect volume.
 */
using UnityEngine;
using DG.Tweening;

public class SoundController : Singleton<SoundController>
{
    public AudioClip speechSound;
    private AudioSource audioSource;
    public GameObject speechButton;
    public bool isPlayed;
    private bool isPaused;

    // Start is called before the first frame update
    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        // CustomPlayerSettings.Instance must already be set when Start runs, since both volumes
        // are read from it.
        audioSource.volume = CustomPlayerSettings.Instance.speechVolume;

        audioSource.ignoreListenerVolume = true;
        speechButton.SetActive(false);
        AudioListener.volume = CustomPlayerSettings.Instance.effectVolume;
    }

    public void PlaySpeech()
    {
        if (speechSound)
        {
            audioSource.clip = speechSound;

            if (!isPlayed)
            {
                AudioListener.volume = 0.1f;

                if (isPaused)
                {
                    audioSource.Play();
                    isPaused = false;
                }
                else
                {
                    audioSource.Play();
                }

                isPlayed = true;
            }
            else
            {
                PauseSpeech();
            }
        }
    }

    public void StopSpeech()
    {
        if (audioSource)
        {
            audioSource.Stop();
        }

        AudioListener.volume = CustomPlayerSettings.Instance.effectVolume;
        isPlayed = false;
        isPaused = false;
    }

    public void PauseSpeech()
    {
        isPaused = true;
        isPlayed = false;
        AudioListener.volume = CustomPlayerSettings.Instance.effectVolume;
        audioSource.Pause();
    }

    // Update is called once per frame
    void Update()
    {
        // StopSpeech and PauseSpeech already clear isPlayed, so this branch catches playback that
        // ended without either call and lifts the ducking.
        if (!audioSource.isPlaying && isPlayed)
        {
            AudioListener.volume = CustomPlayerSettings.Instance.effectVolume;
            isPlayed = false;
        }
    }
}
