/*
 * Pairs a language with the sprite to show for it, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class LocalisedImage
{
    public LocManager.Languages language;
    public Sprite localisedImage;
}
