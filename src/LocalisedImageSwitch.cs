/*
 * Swaps an Image's override sprite per language: the translated cell is treated as a Resources
 * path and loaded on start and on every language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalisedImageSwitch : MonoBehaviour
{
    public Image imageToSwitch;
    public LocManager.Categories Category;
    public string englishText = string.Empty;

    bool loadedImage = false;

    void Start( )
    {
        UpdateImage( );
    }

    public void UpdateImage( )
    {
        // Unloads the previously loaded sprite first; the flag stays true once anything has
        // loaded.
        if ( loadedImage ) {
            Resources.UnloadAsset( imageToSwitch.overrideSprite );
        }

        string output;
        bool useExtraSupportFont;
        float? overrideFontSizePercentage;

        if ( LocManager.Instance.Get( Category, englishText, out output, out useExtraSupportFont, out overrideFontSizePercentage ) ) {
            loadedImage = true;
            imageToSwitch.overrideSprite = Resources.Load<Sprite>( output );
        } else {
            // With no entry, clearing the override shows the Image's own sprite.
            imageToSwitch.overrideSprite = null;
        }
    }
}
