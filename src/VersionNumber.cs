/*
 * At Awake, writes "v", the bundle version and the build date in brackets into the Text on the
 * same object. It throws if no Text is attached.
 */
using UnityEngine;

using UnityEngine.UI;

public class VersionNumber : MonoBehaviour {

	void Awake () 
	{
		Text versionNumber = GetComponent<Text>();

		if(versionNumber == null)
		{
			throw new UnityException("Could not find Text component attached to '" + gameObject.name + "'");
		}

		versionNumber.text = "v" + CurrentBundleVersion.Version + " (" + CurrentBundleVersion.BuildDate + ")";
	}
}
