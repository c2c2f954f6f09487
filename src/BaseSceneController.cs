/*
 * Base behaviour for a tracked scene. When its target is found, it moves a UI panel into the
 * shared main panel and gives the shared SoundController a speech clip that matches the language.
 * When tracking is lost, it hides the panel and stops speech. A coroutine can load the clip by
 * name from an asset bundle instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class BaseSceneController : MonoBehaviour {

	public GameObject[] sceneObjectsToDisable;
	public RectTransform UIObjectRect;
	protected GameObject UIObject;

	public AudioClip speechClip;
	public AudioClip speechClipEn;
	public AudioClip speechClipHe;
	public AudioClip speechClipCZ;

	public string speechClipName;
	private string currentAudioLanguage = string.Empty;


	/// <summary>
	/// After reparenting, local position, rotation, scale and sizeDelta are reset so the rect sits
	/// flush inside panelMain. UIObject is cached from the rect the first time it is needed.
	/// </summary>
	public virtual void OnTrackingFoundAction() {

		if(UIObjectRect) {
			UIObjectRect.SetParent(Singleton<ComponentGetter>.Instance.panelMain);
			UIObjectRect.localScale = new Vector3(1,1,1);
			UIObjectRect.localPosition = new Vector3(0,0,0);
			UIObjectRect.localRotation = new Quaternion(0,0,0,0);
			UIObjectRect.sizeDelta = new Vector2(0,0);
			if(!UIObject)  UIObject = UIObjectRect.gameObject;
			if(UIObject) UIObject.SetActive(true);
		}

		if (speechClip) {
			// speechClip is both the Russian clip and the last fallback. Hebrew or Czech falls
			// through to English when its own clip is missing; for example, Czech with no
			// speechClipCZ plays speechClipEn.
			if (LocalizationManager.CurrentLanguage == "Russian")
				Singleton<SoundController>.Instance.speechSound = speechClip;
			else if (LocalizationManager.CurrentLanguage == "Hebrew" && speechClipHe != null)
				Singleton<SoundController>.Instance.speechSound = speechClipHe;
			else if (LocalizationManager.CurrentLanguage == "Czech" && speechClipCZ != null)
				Singleton<SoundController>.Instance.speechSound = speechClipCZ;
			else if (speechClipEn != null)
				Singleton<SoundController>.Instance.speechSound = speechClipEn;
			else
				Singleton<SoundController>.Instance.speechSound = speechClip;
			
			Singleton<SoundController>.Instance.speechButton.SetActive(true);

			// Storing current language to be able to detect the change and to update audio
			currentAudioLanguage = LocalizationManager.CurrentLanguage;
		}		

	}

	public virtual IEnumerator LoadContentFromBundle() {

		if(speechClip) yield break;

		if (gameObject.activeSelf) {

			string speechBundleName = Singleton<DLCContentManager>.Instance.currentSpeechBundle;
			if(string.IsNullOrEmpty(speechClipName) || string.IsNullOrEmpty(speechBundleName)) yield break;

			string speechObjectName = speechClipName;
			// The postfix is added only when neither the language code nor the DLC postfix is
			// "ru"; for example, "intro" with postfix "en" loads "intro_en".
			if(LocalizationManager.CurrentLanguageCode != "ru" && Singleton<DLCContentManager>.Instance.currentLanguagePostfix != "ru")  {
				speechObjectName = speechObjectName + "_" + Singleton<DLCContentManager>.Instance.currentLanguagePostfix;
			}
			
			// The callback writes the loaded clip into speechClip, which is tested once the
			// coroutine ends. Any later call then returns at the first check.
			yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadObjectFromBundle<AudioClip>(speechBundleName, speechObjectName, (AudioClip objectToLoad)=> {speechClip = objectToLoad;}));
			
            if (speechClip) {
				Singleton<SoundController>.Instance.speechSound = speechClip;
				Singleton<SoundController>.Instance.speechButton.SetActive(true);
			}			
			else Singleton<SoundController>.Instance.speechButton.SetActive(false);
		}
	}

	public virtual void OnTrackingLostAction() {
		if(!UIObject && UIObjectRect) UIObject = UIObjectRect.gameObject;
		if(UIObject) UIObject.SetActive(false);

		// The MissingReferenceException catch means a destroyed SoundController or speech button
		// is only logged.
		if(Singleton<SoundController>.Instance != null) {
			try {
				Singleton<SoundController>.Instance.StopSpeech();
				Singleton<SoundController>.Instance.speechButton.SetActive(false);
			} catch(MissingReferenceException) {Debug.Log("Sound Controller - null!");}
		}
	}

	public virtual void OnObjectDestroy() {
        if(!UIObject && UIObjectRect) UIObject = UIObjectRect.gameObject;
        if(UIObject) Destroy(UIObject);
	}

	public virtual void Update()
    {
    }
}
