using I2.Loc;
using UnityEngine;

/// <summary>
/// Localization enabler.
/// </summary>
public class LocalizationEnabler : MonoBehaviour {

    public GameObject objectToDisable;
	public bool isDisable_Ru;
	public bool isDisable_En;
    public bool isDisable_He;
	public bool isDisable_CZ;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		// The current language is applied now and again on every localize event.
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizationWasChanged;
        if (objectToDisable == null) {
            objectToDisable = gameObject;
        }
        LocalizationWasChanged ();
	}

	void OnDestroy () {
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizationWasChanged;
	}

	/// <summary>
	/// Localizations the was changed.
	/// </summary>
	void LocalizationWasChanged()
	{
		if (objectToDisable != null)
		{
			// Hides the object when the current language is flagged, and shows it for every other
			// language, unknown ones included.
			if(LocalizationManager.CurrentLanguage == "Russian" && isDisable_Ru 
				|| LocalizationManager.CurrentLanguage == "English" && isDisable_En
				|| LocalizationManager.CurrentLanguage == "Hebrew" && isDisable_He
				|| LocalizationManager.CurrentLanguage == "Czech" && isDisable_CZ ){
				objectToDisable.SetActive(false);
			}else{
				objectToDisable.SetActive(true);
			}
		}
	}
}
