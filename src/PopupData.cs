/*
 * One cross-promotion: its body and button texts, the store id of the promoted app and its image.
 * An asset, so buttons can pass it to UIHandler.OpenCrossPromo.
 */
using UnityEngine;

public class PopupData : ScriptableObject
{
    public string bodyText;
    public string buttonText;
    public string url;
    public Sprite popupSprite;
}
