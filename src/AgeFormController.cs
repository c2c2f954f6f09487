/*
 * Keeps the check button disabled until the pass field holds at least four characters, and
 * upper-cases the field's text on every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgeFormController : MonoBehaviour {

    public InputField passInputField;
    public Button checkButton;

    public void Start()
    {
        checkButton.interactable = false;
    }

    public void PassInputFieldValueChange()
    {
        if (passInputField.text.Length > 0)
        {
            passInputField.text = passInputField.text.ToUpper();
        }

        // Three characters keep the button off. Four or more turn it on.
        if (passInputField.text.Length < 4)
        {
            checkButton.interactable = false;
        } else
        {
            Debug.Log("TRUE");
            checkButton.interactable = true;
        }
    }

}
