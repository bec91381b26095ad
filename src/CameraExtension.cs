/*
 * Finds the camera on the object tagged UICamera and caches it in a static field for later calls.
 * When no such camera is found, it logs a warning and falls back to Camera.main.
 */
using UnityEngine;

public static class CameraExtension
{
	public static Camera uiCamera = null;

	public static Camera GetUICamera(this Camera camera)
	{
		if(uiCamera != null)
		{
			return uiCamera;
		}

		GameObject uiCameraObj = GameObject.FindWithTag("UICamera");
		if(uiCameraObj != null)
		{
			uiCamera = uiCameraObj.GetComponent<Camera>();

			if(uiCamera != null)
			{
				return uiCamera;
			}
		}

		Debug.LogWarning ("Camera tagged 'UICamera' does not exist, tag UI Camera correctly. Returning Main Camera instead.");

		return Camera.main;
	}
}
