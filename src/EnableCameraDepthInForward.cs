/*
 * At Start, turns on the depth texture for the attached camera, but only when no depth texture
 * mode is set, so existing modes are kept.
 */
using UnityEngine;

[RequireComponent(typeof (Camera))]
public class EnableCameraDepthInForward : MonoBehaviour 
{
	void Start()
	{
		Set ();
	}

	void Set()
	{
		if(GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
		{
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
		}
	}
}
