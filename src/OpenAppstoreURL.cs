/*
 * Opens the store page of an app, given by its Android bundle id.
 */
using UnityEngine;

public class OpenAppstoreURL : MonoBehaviour
{
    public string AndroidBundleID;

    const string AndroidMarketURL = "market://details?id=";

    public void OpenStorePage()
    {
        if (string.IsNullOrEmpty(AndroidBundleID))
        {
            Debug.LogWarning("No store id set on '" + gameObject.name + "'");
            return;
        }

        Application.OpenURL(AndroidMarketURL + AndroidBundleID);
    }
}
