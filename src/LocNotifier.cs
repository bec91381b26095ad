/*
 * Changes the active language and pushes the change to the UI. It can step forward or back through
 * Languages with wraparound, or set a language directly by index. Each change goes to LocManager
 * to be set and saved. RefreshAllLocalizedText, which LocManager.SetLanguage calls, updates every
 * UILocTextLabel, LocalisedURLOpener and LocalisedImageSwitch found under LocManager's GameObject.
 */
using UnityEngine;
using System;

public class LocNotifier : MonoBehaviour
{
    public static LocNotifier instance;

    /// <summary>
    /// Change to the next language
    /// </summary>
    public void ChangeToNextLanguage( )
    {
        ChangeLanguage( true );
    }

    /// <summary>
    /// Change to the previous language
    /// </summary>
    public void ChangeToPreviousLanguage( )
    {
        ChangeLanguage( false );
    }

    void Awake( )
    {
        instance = this;
    }

    private void ChangeLanguage( bool increase )
    {
        // Increment our language enum
        int thisLanguage = ( int ) LocManager.Instance.CurrentLanguage;
        if ( increase )
            thisLanguage++;
        else
            thisLanguage--;

        int numLanguages = Enum.GetValues( typeof( LocManager.Languages ) ).Length;

        // Go back to first language if we're trying to overflow
        if ( thisLanguage >= numLanguages ) {
            thisLanguage = 0;
        }
        // Go to last language if we're trying to underflow
        else if ( thisLanguage < 0 ) {
            thisLanguage = numLanguages - 1;
        }

        LocManager.Instance.SetLanguage( ( LocManager.Languages ) thisLanguage );
        LocManager.Instance.SaveLanguageSelection( );
    }

    /// <summary>
    /// The int is cast unchecked, so it must be a valid Languages value.
    /// </summary>
    public void ChangeLanguage( int a_language )
    {
        LocManager.Instance.SetLanguage( ( LocManager.Languages ) a_language );
        LocManager.Instance.SaveLanguageSelection( );
    }

    public void RefreshAllLocalizedText( )
    {
        // Passing true includes inactive objects; only components under LocManager's own
        // GameObject are reached.
        UILocTextLabel [] textElements = LocManager.Instance.gameObject.GetComponentsInChildren<UILocTextLabel>( true );
        for ( int i = 0; i < textElements.Length; i++ ) {
            textElements[i].RefreshText( );
        }
        LocalisedURLOpener [] urlElements = LocManager.Instance.gameObject.GetComponentsInChildren<LocalisedURLOpener>( true );
        for ( int i = 0; i < urlElements.Length; i++ ) {
            urlElements[i].RefreshText( );
        }
        LocalisedImageSwitch [] imageElements = LocManager.Instance.gameObject.GetComponentsInChildren<LocalisedImageSwitch>( true );
        for ( int i = 0; i < imageElements.Length; i++ ) {
            imageElements[i].UpdateImage( );
        }
    }
}
