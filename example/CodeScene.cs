/*
 * Builds a password form and an age form from UI components, wiring each input field's
 * value-change event to its controller's handler. It then types one string into each form a
 * character at a time. After every character, Type prints the field text and whether the check
 * button is interactable. For the password form it also prints the reply text, so the controllers'
 * input handling shows line by line.
 */
using System;
using UnityEngine;
using static Program;
using UnityEngine.UI;

/// <summary>
/// Code entry forms: `code <code length> <typed text>` types the text into the password form, then the age form.
/// </summary>
public static class CodeScene
{
    public class World
    {
        public PasswordFormController password;
        public InputField passwordField;
        public Text reply;
        public Button passwordButton;
        public AgeFormController age;
        public InputField ageField;
        public Button ageButton;
    }

    /// <summary>Builds both forms, runs their first frame and gives the password form its code length.</summary>
    public static World Build(int codeLength)
    {
        World w = new World();
        GameObject passwordForm = new GameObject("PasswordForm");
        w.passwordField = Child<InputField>(passwordForm, "PassInputField");
        w.reply = Child<Text>(passwordForm, "QueryResult");
        w.passwordButton = Child<Button>(passwordForm, "CheckButton");
        w.password = passwordForm.AddComponent<PasswordFormController>();
        w.password.passInputField = w.passwordField;
        w.password.queryResultString = w.reply;
        w.password.checkButton = w.passwordButton;
        // Every change to the field text reaches the controller, including those made by TypeChar
        // in Type.
        w.passwordField.onValueChanged.AddListener(text => w.password.PassInputFieldValueChange());

        GameObject ageForm = new GameObject("AgeForm");
        w.ageField = Child<InputField>(ageForm, "AgeInputField");
        w.ageButton = Child<Button>(ageForm, "CheckButton");
        w.age = ageForm.AddComponent<AgeFormController>();
        w.age.passInputField = w.ageField;
        w.age.checkButton = w.ageButton;
        w.ageField.onValueChanged.AddListener(text => w.age.PassInputFieldValueChange());

        Engine.Step();
        // The code length is given only after the first frame has run.
        w.password.SetCodeLenght(codeLength);
        return w;
    }

    public static void Run(string[] args)
    {
        // The defaults are a 6-character code and a text mixing letters, digits, signs and a
        // comma.
        int codeLength = args.Length > 0 ? int.Parse(args[0]) : 6;
        string typed = args.Length > 1 ? args[1] : "ab,+c-1d2";
        World w = Build(codeLength);

        Console.WriteLine("password form: code length " + w.password.codeCount + ", content type " + w.passwordField.contentType
            + ", button interactable=" + w.passwordButton.interactable);
        // The reply is preset so the output shows whether typing changes it.
        w.reply.text = "Code not found";
        Console.WriteLine("reply text before typing: \"" + w.reply.text + "\"");
        Type(w.passwordField, w.passwordButton, typed, w.reply);

        Console.WriteLine();
        Console.WriteLine("age form: button interactable=" + w.ageButton.interactable);
        Type(w.ageField, w.ageButton, typed, null);
    }

    static void Type(InputField field, Button button, string typed, Text reply)
    {
        foreach (char ch in typed)
        {
            string before = field.text;
            field.TypeChar(ch);
            // A character counts as dropped when the field text is unchanged after TypeChar. The
            // reply is null for the age form, which has no reply text, so that part is left out.
            Console.WriteLine("typed '" + ch + "'" + (field.text == before ? " (dropped)" : "").PadRight(10) + " text=\"" + field.text
                + "\" button interactable=" + button.interactable + (reply != null ? " reply=\"" + reply.text + "\"" : ""));
        }
    }
}
