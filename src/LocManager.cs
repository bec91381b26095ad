/*
 * Loads tab-separated translation tables from Resources at Awake, one table per category. Each row
 * holds one phrase, with one column per Languages value and English in column 0. Start applies the
 * saved language, or the device language if none is saved, through SetLanguage, which asks
 * LocNotifier to refresh every localized component. Lookups match the English column
 * case-insensitively. SetText writes the result into a UI Text and applies the font and size
 * rules.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class LocManager : MonoBehaviour
{
    public enum Categories
    {
        Menu,
    }

    /// <summary>
    /// Each value's integer is its column index, and the number of values is the required column
    /// count, so adding or reordering values means changing every table.
    /// </summary>
    public enum Languages
    {
        English,
        French,
        Italian,
        German,
        Spanish,
        Japanese,
        Chinese_Traditional,
        Chinese,
        Korean,
        Russia,
        Thai,
        Arabic,
        Brazilian_Portuguese,
    }

    /// <summary>
    /// Relative to a Resources folder; files are named Loc_ followed by the category name.
    /// </summary>
    const string CSVFolderPath = "Localisation/";

    [SerializeField]
    Languages DefaultLanguage = Languages.English;
    /// <summary>
    /// Languages listed here make Get report useExtraSupportFont.
    /// </summary>
    [SerializeField]
    Languages[] FontChangeLanguages;

    public Font RegularFont;
    public Font ExtraSupportFont;
    public Font ThaiFont;

    /// <summary>
    /// LanguageSizePercentages[i] is the scale for LanguagesToUseDifferentSizes[i], so the second
    /// array must be at least as long as the first.
    /// </summary>
    public Languages[] LanguagesToUseDifferentSizes;
    public float[] LanguageSizePercentages;

    public class LanguageStrings
    {
        public string[] Strings;

        public LanguageStrings( string[] strings )
        {
            Strings = strings;
        }

        public string Get( Languages language )
        {
            // The language's enum value picks the field in this row.
            return Strings[(int)language];
        }

    }

    Dictionary<Categories, List<LanguageStrings>> AllText = new Dictionary<Categories, List<LanguageStrings>>( );

    public static LocManager Instance;

    public Languages CurrentLanguage { get; private set; }

    private const string PlayerPrefsKey = "CurrentLanguage";

    void Awake( )
    {
        Instance = this;

        // Every category is read here, so a missing or malformed table throws during Awake.
        foreach ( Categories category in Enum.GetValues( typeof( Categories ) ) ) {
            AllText.Add( category, GetLanguageStrings( category ) );
        }
    }

    void Start( )
    {
        Debug.Log( ( Languages ) PlayerPrefs.GetInt( PlayerPrefsKey, -1 ) );
        // A saved choice wins; the device language is used only when the key is absent.
        SetLanguage( ( Languages ) PlayerPrefs.GetInt( PlayerPrefsKey, (int)GetInstalledLanguage( ) ) );
    }

    /// <summary>
    /// Filled on the first call of the five-argument Get, with lowerCaseTextCache holding the
    /// lower-cased English column at the same indexes.
    /// </summary>
    LanguageStrings[] categoriesTextCached;
    string[] lowerCaseTextCache;

    public static List<LanguageStrings> GetLanguageStrings( Categories category )
    {
        string fileName = CSVFolderPath + "Loc_" + category;

        TextAsset data = Resources.Load<TextAsset>( fileName );

        if ( data == null ) {
            throw new UnityException( "Could not open CSV file Resources/" + fileName );
        }

        // Normalises line endings so that splitting on newlines leaves no carriage return in the
        // last column.
        string csvText = data.text.Replace( "\r\n", "\n" );
        string[] lines = csvText.Split( '\n' );

        List<LanguageStrings> strings = new List<LanguageStrings>( );

        int numLanguages = Enum.GetValues( typeof( Languages ) ).Length;

        for ( int i = 0; i < lines.Length; ++i ) {
            string line = lines[i];
            // Blank or whitespace-only lines are skipped, but the i reported in errors still
            // counts them.
            if ( !string.IsNullOrEmpty( line.Trim( ) ) ) {
                string[] fields = line.Split( '\t' );
                // With the 13 languages, a row that splits into 12 fields throws.
                if ( fields.Length != numLanguages ) {
                    throw new UnityException( "Error parsing '" + category + ".csv' line " + i + ": Incorrect number of columns (has " + fields.Length + ", expected " + numLanguages + "\n" + line );
                }

                strings.Add( new LanguageStrings( fields ) );
            }
        }

        return strings;
    }

    public void SetLanguage( Languages language )
    {
        Languages prevLang = CurrentLanguage;
        CurrentLanguage = language;

        // Relies on LocNotifier.instance already being set by its Awake.
        LocNotifier.instance.RefreshAllLocalizedText( );
    }

    public void SaveLanguageSelection( )
    {
        PlayerPrefs.SetInt( PlayerPrefsKey, (int)CurrentLanguage );
        PlayerPrefs.Save( );
    }

    private Languages GetInstalledLanguage( )
    {
        // System languages not listed fall back to English; Portuguese maps to
        // Brazilian_Portuguese.
        switch ( Application.systemLanguage ) {
            case SystemLanguage.English:
                return Languages.English;
            case SystemLanguage.French:
                return Languages.French;
            case SystemLanguage.Italian:
                return Languages.Italian;
            case SystemLanguage.German:
                return Languages.German;
            case SystemLanguage.Spanish:
                return Languages.Spanish;
            case SystemLanguage.Thai:
                return Languages.Thai;
            case SystemLanguage.Russian:
                return Languages.Russia;
            case SystemLanguage.Arabic:
                return Languages.Arabic;
            case SystemLanguage.Portuguese:
                return Languages.Brazilian_Portuguese;
            case SystemLanguage.ChineseTraditional:
                return Languages.Chinese_Traditional;
            case SystemLanguage.Chinese:
                return Languages.Chinese;
            case SystemLanguage.Japanese:
                return Languages.Japanese;
            case SystemLanguage.Korean:
                return Languages.Korean;
            default:
                return Languages.English;
        }
    }

    public bool Get( Categories category, string englishString, out string output, out bool useExtraSupportFont, out float? overrideFontSizePercentage )
    {
        useExtraSupportFont = false;
        overrideFontSizePercentage = null;

        if ( categoriesTextCached == null ) {
            categoriesTextCached = new LanguageStrings[AllText[category].Count];
            AllText[category].CopyTo( categoriesTextCached );

            lowerCaseTextCache = new string[categoriesTextCached.Length];
            for ( int i = 0; i < lowerCaseTextCache.Length; i++ ) {
                lowerCaseTextCache[i] = categoriesTextCached[i].Strings[0].ToLower( );
            }
        }

        if ( !string.IsNullOrEmpty( englishString ) ) {
            LanguageStrings textObj = null;

            // There is no break, so when English entries repeat, the last matching row wins.
            for ( int i = 0; i < categoriesTextCached.Length; i++ ) {
                if ( lowerCaseTextCache[i] == englishString.ToLower() ) {
                    textObj = categoriesTextCached[i];
                }
            }

            if ( textObj != null ) {
                output = textObj.Get( CurrentLanguage );

                for ( int i = 0; i < FontChangeLanguages.Length; i++ ) {
                    if ( FontChangeLanguages[i] == CurrentLanguage ) {
                        useExtraSupportFont = true;
                        break;
                    }
                }

                for ( int i = 0; i < LanguagesToUseDifferentSizes.Length; i++ ) {
                    if ( LanguagesToUseDifferentSizes[i] == CurrentLanguage ) {
                        // If a language is listed twice, the last percentage wins.
                        overrideFontSizePercentage = LanguageSizePercentages[i];
                    }
                }

                return true;
            }
        }

        // Also reached for a null or empty phrase: output is empty and the flags stay false and
        // null.
        output = string.Empty;
        return false;
    }

    public string Get( Categories category, string englishString )
    {
        // Uses no cache; it lower-cases every row on each call and returns the English phrase
        // itself when nothing matches.
        List<LanguageStrings> catText = AllText[category];

        if ( !string.IsNullOrEmpty( englishString ) ) {
            LanguageStrings textObj = null;

            for ( int i = 0; i < catText.Count; i++ ) {
                if ( catText[i].Strings[0].ToLower( ).CompareTo( englishString.ToLower( ) ) == 0 ) {
                    textObj = catText[i];
                }
            }

            if ( textObj != null ) {
                return textObj.Get( CurrentLanguage );
            }
        }

        return englishString;
    }

    /// <summary>
    /// Attempt to get localised version of string. If localised version doesn't exist, nothing happens.
    /// </summary>
    /// <param name="text">the text field to replace with the localised version</param>
    /// <param name="category">the spreadsheet in localisation folder to use as lookup</param>
    /// <param name="englishPhrase">the phrase to match in the spreadsheet to find the translation</param>
    /// <param name="originalFont">the font being used for non-supported language before we changed it</param>
    /// <returns>whether or not localised version was available</returns>
    public bool SetText( Text text, Categories category, string englishPhrase, Font originalFont = null )
    {
        string output;
        bool useExtraSupportFont;
        float? overrideFontSizePercentage;
        // The result is ignored; an empty output, from a missing row or an empty cell, counts as
        // no translation.
        Get( category, englishPhrase, out output, out useExtraSupportFont, out overrideFontSizePercentage );

        if ( !string.IsNullOrEmpty( output ) ) {
            text.text = output;

            // Update Size
            overrideFontSizePercentage = ( overrideFontSizePercentage == null ) ? 1f : overrideFontSizePercentage;
            // Multiplies the Text's current size, for example 30 × 0.8 gives 24, so each call
            // scales again from the last result.
            text.fontSize = ( int )( text.fontSize * overrideFontSizePercentage.Value );

            // Thai always takes ThaiFont, ahead of the extra-support rule.
            if ( CurrentLanguage == Languages.Thai ) {
                text.font = ThaiFont;
            } else {
                // Unity's object truth test: a null or destroyed font falls through to
                // RegularFont.
                if ( originalFont ) {
                    text.font = useExtraSupportFont ? ExtraSupportFont : originalFont;
                } else {
                    text.font = useExtraSupportFont ? ExtraSupportFont : RegularFont;
                }
            }

            return true;
        }

        return false;
    }
}
