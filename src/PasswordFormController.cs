/*
 * Filters a code-entry field as characters are typed, forces its text to uppercase and enables the
 * check button only once the text reaches the required length. SetCodeLenght sets that length and
 * picks the filter: under 10 uses the Standard set, which also allows ',' and '+', otherwise only
 * letters and digits. Start must run first, since it disables the button and hooks ValidateInput
 * into the field, and PassInputFieldValueChange re-evaluates the button from the current text.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class PasswordFormController : MonoBehaviour
{
    public InputField
        passInputField; // Password input field, number/char only, always uppercase

    public Text queryResultString; // Server response string value
    public Button checkButton; // Button activates when input filled
    public int codeCount; // Required code length

    void Start()
    {
        checkButton.interactable = false;
        // Whatever ValidateInput returns is what the field inserts, and '\0' makes the InputField
        // drop the typed character.
        passInputField.onValidateInput += delegate (string text, int charIndex, char ch)
        {
            return ValidateInput(text, charIndex, ch);
        };
    }


    public void PassInputFieldValueChange()
    {
        queryResultString.text = string.Empty; // Clean string from any server reply
        if (passInputField.text.Length > 0)
        {
            passInputField.text = passInputField.text.ToUpper(); // Uppercase is forced
        }

        // Example: with codeCount 6, five characters keep the button disabled and six or more
        // enable it.
        if (passInputField.text.Length < codeCount)
        {
            checkButton.interactable = false;
        }
        else
        {
            Debug.Log("TRUE");
            checkButton.interactable = true;
        }
    }

    public void SetCodeLenght(int codeLenght)
    {
        codeCount = codeLenght;
        // Example: a length of 8 selects Standard (letters, digits, ',' and '+'), while 12 selects
        // Alphanumeric, and ValidateInput branches on this choice.
        if (codeCount < 10) passInputField.contentType = InputField.ContentType.Standard;
        else passInputField.contentType = InputField.ContentType.Alphanumeric;
    }

    public char ValidateInput(string text, int charIndex, char ch) // Validate entered any text
    {
        if (passInputField.contentType == InputField.ContentType.Standard) // letters, numbers, ',' and '+'
        {
            // Lowercase letters pass here and are uppercased afterwards by
            // PassInputFieldValueChange.
            if (ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch >= '0' && ch <= '9'
                || ch == ','
                || ch == '+'
               )
                return ch;
        }
        else if (passInputField.contentType == InputField.ContentType.Alphanumeric) // if letters and numbers
        {
            if (ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch >= '0' && ch <= '9')
                return ch;
        }

        // A disallowed character, or any other content type, falls through to '\0' and is
        // rejected.
        return '\0';
    }
}
