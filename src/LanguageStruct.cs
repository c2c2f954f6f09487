/*
 * Serializable pair of a language's name and the sprite shown for it.
 */
using System;
using UnityEngine;

[Serializable]
public class LanguageStruct
{
    public string language;
    public Sprite imageOfLanguage;
}
