/*
 * Checks PlayerPrefs for the "NoAds" key every frame and, once it exists, disables this object's
 * Button for good; nothing here turns it back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemoveAdsButton : MonoBehaviour
{
    Button button;

    void Awake()
    {
        button = GetComponent<Button>();
    }

	void Update ()
    {
	    if(PlayerPrefs.HasKey("NoAds"))
        {
            button.interactable = false;
        }
	}
}
