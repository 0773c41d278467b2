using I2.Loc;
using TMPro;
using UnityEngine;

/// <summary>
/// Localisation helpers used across the game's texts.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// The term's text in the current language; a term with no translation is returned as it is,
    /// and null gives an empty string.
    /// </summary>
    public static string ToLocalized(this string term)
    {
        if (term == null)
        {
            return string.Empty;
        }

        string translation = LocalizationManager.GetTermTranslation(term);
        return translation ?? term;
    }

    /// <summary>
    /// Gives the text the font of the current language. The font term's translation names the
    /// font asset, which is loaded from Resources, as the localisation package resolves its asset
    /// terms; without a translation or an asset the text keeps its font.
    /// </summary>
    public static void SetLocalizedFont(this TMP_Text text)
    {
        if (text == null)
        {
            return;
        }

        string fontName = LocalizationManager.GetTermTranslation(Constants.Localization.kFontTerm);
        if (string.IsNullOrEmpty(fontName))
        {
            return;
        }

        TMP_FontAsset font = Resources.Load<TMP_FontAsset>(fontName);
        if (font != null && text.font != font)
        {
            text.font = font;
        }
    }
}
