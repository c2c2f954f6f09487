/*
 * Once, at start, sets the shared material's main texture from the current localization language,
 * with English as the fallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeMaterialTexture : MonoBehaviour 
{

    public Material localizationMaterial;
    public Texture ruTexture;
    public Texture enTexture;
    public Texture heTexture;
    public Texture czTexture;
    // Use this for initialization
    void Start () 
    {
        // Each branch writes _MainTex on the material object itself, so every renderer using that
        // material shows the chosen texture.
        if(I2.Loc.LocalizationManager.CurrentLanguage == "Russian")
        {
            localizationMaterial.SetTexture("_MainTex", ruTexture);
        }
        else if(I2.Loc.LocalizationManager.CurrentLanguage == "English")
            {
            localizationMaterial.SetTexture("_MainTex", enTexture);
        }

        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Hebrew")
        {
            localizationMaterial.SetTexture("_MainTex", heTexture);
        }

        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Czech" && czTexture != null)
        {
            localizationMaterial.SetTexture("_MainTex", czTexture);
        }
        else
        {
            localizationMaterial.SetTexture("_MainTex", enTexture);
        }


    }
	

}
