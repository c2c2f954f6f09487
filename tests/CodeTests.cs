/*
 * Checks the code-entry forms. The input validator filters and upper-cases typed characters, and
 * each form's button turns interactable once the text is long enough. Type feeds characters one at
 * a time through TypeChar, so the validator sees each one.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CodeTests : EngineTest
{
    static void Type(InputField field, string typed)
    {
        foreach (char ch in typed) field.TypeChar(ch);
    }

    [Fact]
    public void PasswordFormUpperCasesFiltersAndEnablesTheButtonAtTheCodeLength()
    {
        CodeScene.World w = CodeScene.Build(6);
        Assert.Equal(InputField.ContentType.Standard, w.passwordField.contentType);
        Assert.False(w.passwordButton.interactable);
        w.reply.text = "Code not found";

        // "ab-,+ c" becomes "AB,+C" because the hyphen and space are dropped; typing also clears
        // the reply text.
        Type(w.passwordField, "ab-,+ c");
        Assert.Equal("AB,+C", w.passwordField.text);
        Assert.Equal("", w.reply.text);
        Assert.False(w.passwordButton.interactable);
        Type(w.passwordField, "1");
        Assert.Equal("AB,+C1", w.passwordField.text);
        Assert.True(w.passwordButton.interactable);
        // Typing past the code length keeps the button enabled, but assigning shorter text
        // directly disables it again.
        Type(w.passwordField, "z");
        Assert.True(w.passwordButton.interactable);
        w.passwordField.text = "AB";
        Assert.False(w.passwordButton.interactable);
    }

    [Fact]
    public void AgeFormUpperCasesAndEnablesTheButtonFromFourCharacters()
    {
        CodeScene.World w = CodeScene.Build(6);
        Assert.False(w.ageButton.interactable);
        // The age button needs four characters, and this field keeps the hyphen that the password
        // field drops.
        Type(w.ageField, "ab1");
        Assert.Equal("AB1", w.ageField.text);
        Assert.False(w.ageButton.interactable);
        Type(w.ageField, "-");
        Assert.Equal("AB1-", w.ageField.text);
        Assert.True(w.ageButton.interactable);
    }

    [Theory]
    [InlineData(9, "aZ09,+", "-. _#\u00e9")]
    [InlineData(10, "aZ09", ",+-. _#\u00e9")]
    public void ValidatorKeepsOnlyTheCharactersOfTheContentType(int codeLength, string kept, string dropped)
    {
        CodeScene.World w = CodeScene.Build(codeLength);
        foreach (char ch in kept) Assert.Equal(ch, w.password.ValidateInput("", 0, ch));
        foreach (char ch in dropped) Assert.Equal('\0', w.password.ValidateInput("", 0, ch));
    }
}
