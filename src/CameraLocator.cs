using UnityEngine;

/// <summary>
/// Camera locator.
/// This is used when user is changing views from one camera POSITION to another.
/// Put it in there and it will move when they change.
/// </summary>
public class CameraLocator : MonoBehaviour
{
	/// <summary>
	/// The position ID, use an appropriate from the static lists.
	/// </summary>
	public CameraPositions positionID;
	/// <summary>
	/// The ortho size of the point, how wide should you be able to see? Remember this is confined also to
	/// the map bounds.
	/// </summary>
	public float orthoSize = 5.0f;
}
