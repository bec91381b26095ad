/*
 * Keeps a URL picked from the localisation table by englishText, refreshed on start and on each
 * language change, and opens it on request.
 */
using UnityEngine;

public class LocalisedURLOpener : MonoBehaviour
{
    public string defaultUrlToOpen;
    public LocManager.Categories Category;
    private string urlToOpen;
    public string englishText = string.Empty;

    void Start( )
    {
        RefreshText( );
    }

    public void RefreshText( )
    {
        bool useExtraSupportFont;
        float? overrideFontSizePercentage;

        LocManager.Instance.Get( Category, englishText, out urlToOpen, out useExtraSupportFont, out overrideFontSizePercentage );

        // Get outputs an empty string on no match, so the default applies then.
        if ( string.IsNullOrEmpty( urlToOpen ) ) {
            urlToOpen = defaultUrlToOpen;
        }
    }

    public void OpenURL( )
    {
        Application.OpenURL( urlToOpen );
    }
}
