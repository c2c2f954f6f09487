/*
 * Holds Inspector-set data for one book: identifiers, preview image, free and download flags,
 * purchase and download links, bundle load parameters and a LanguageSupport set.
 */
using System;
using UnityEngine;

[Serializable]
public class LanguageSupport
{
    /// <summary>
    /// All four flags start true, so each stays enabled unless cleared in the Inspector.
    /// </summary>
    public bool Ru = true;
    public bool En = true;
    public bool He = true;
    public bool Cz = true;
}


public class BookInfo : MonoBehaviour
{
    public string bookID;
    public Sprite previewImage;
    public string productTitleID;
    public string productDescriptionID;

    public bool isNeedDownload;

    public bool isFree;
    public bool isPage;

    public string buyURL;
    public string buyIAPid;

    public string downloadURL;

    public BundlesToLoadParametres bundlesToLoadParametres;
    public LanguageSupport supportedLanguages;
}
