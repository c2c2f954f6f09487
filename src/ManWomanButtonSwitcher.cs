using UnityEngine.UI;
using UnityEngine;


/// <summary>
/// Man woman button switcher.
/// </summary>
public class ManWomanButtonSwitcher : MonoBehaviour
{

    public Sprite womanBackground;
    public Image[] bgButtonsImages;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start ()
    {
        // Only the women's coloring scene swaps the button backgrounds; other scenes keep the
        // sprites set in the editor.
        if(Application.loadedLevelName == "mb_coloring_Vol1Women")
        {
            for (int i = 0; i < bgButtonsImages.Length; i++)
            {
                bgButtonsImages[i].sprite = womanBackground;
            }
        }
    }

}
