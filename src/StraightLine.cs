/*
 * Feeds a LineRenderer the world positions of the point container's descendants, each shifted by
 * an offset. It runs on enable and, when autoUpdate is set, every frame; with loop on, the first
 * marker is repeated at the end to close the shape.
 */
using UnityEngine;

public class StraightLine : MonoBehaviour 
{
	public Transform pointContainer	= null;
	public bool autoUpdate 			= false;
	public bool loop				= false;
	public Vector3 offset			= Vector3.zero;
	private LineRenderer lineRenderer;
	private Vector3[] points;

	void OnEnable()
	{
		UpdatePosition();
	}

	void Update()
	{
		if(autoUpdate)
			UpdatePosition();
	}

	public void UpdatePosition () 
	{
		if(!pointContainer)
			pointContainer = transform;
		if(!lineRenderer)
		   lineRenderer = GetComponent<LineRenderer>();
		
		Transform[] childObjects = pointContainer.GetComponentsInChildren<Transform>();
		// First one is the parent
		if(childObjects.Length > 1)
		{
			// GetComponentsInChildren also returns the container itself, so it is skipped. For
			// example, three markers with loop on give 4 - 1 + 1 = 4 positions, the last one
			// repeating the first marker.
			points = new Vector3[childObjects.Length - 1  + (loop ? 1 : 0)];
			lineRenderer.positionCount = points.Length;
			for(int i = 1; i < childObjects.Length; i++)
			{
				points[i - 1] = childObjects[i].position;
				points[i - 1] += offset;
			}
			if(loop)
			{
				points[points.Length - 1] = childObjects[1].position;
				points[points.Length - 1] += offset;
			}
			lineRenderer.SetPositions(points);
		}
		
	}
}
