using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Script for the Wave surface Environment visual & collision. Generates a environment mesh based on a camera according to a collision volume.
/// </summary>
[System.Serializable]
public class EnvironmentWaveSurface : MonoBehaviour 
{
	/// <summary>
	/// Enum to define layers
	/// </summary>
	private enum Layers
	{
		Water,
		Sand,
		Lava,
        Acid,
		NONE,
	}

	/// <summary>
	/// Serializable class to store the wave data.
	/// </summary>
	[System.Serializable]
	public class WaveData
	{
		/// <summary>
		/// How long the wave latice width should be
		/// </summary>
		public float waveLength;
		/// <summary>
		/// The height of the wave peaks.
		/// </summary>
		public float amplitude;
		/// <summary>
		/// The speed of the wave animation.
		/// </summary>
		public float speed;
		/// <summary>
		/// The offset of points of the wave.
		/// </summary>
		public float chop;

		//Calculated values
		/// <summary>
		/// The calculated frequency given the wave length.
		/// </summary>
		[HideInInspector]
		public float frequency;
		/// <summary>
		/// The phase offset.
		/// </summary>
		[HideInInspector]
		public float phaseOffset;
		/// <summary>
		/// The horizontal steepness factor derived from the chop.
		/// </summary>
		[HideInInspector]
		public float q;
	}

	/// <summary>
	/// Array of waves
	/// </summary>
	public List<WaveData> waves;

	private float elapsed;
	private float scale;
	private float start;

	//Runtime generated data
	/// <summary>
	/// The list of points X which move
	/// </summary>
	[HideInInspector]
	public float[] waveX = new float[64];
	/// <summary>
	/// The list of points Y which move
	/// </summary>
	[HideInInspector]
	public float[] waveY = new float[64];
	/// <summary>
	/// The size of the height field
	/// </summary>
	[HideInInspector]
	public int	heightFieldSize = 64;
	/// <summary>
	/// The wave points.
	/// </summary>
	[HideInInspector]
	public Vector2[] wavePoints = new Vector2[64];
	public float baseScale = 1.5f;
	
	private Vector3[] waterVertices;
	private Vector2[] waterUVs;

	private Vector3[] waterSurfaceVertices;
	private Vector2[] waterSurfaceUVs;
	private Color[] waterSurfaceColors;
	
	private Vector2 bottomLeft = new Vector2();
	private Vector2 topRight = new Vector2();
	
	[SerializeField]
	private Color surfaceColour;
	[SerializeField]
	private Material surfaceMaterial;
	[SerializeField]
	private Material waterMaterial;

	private Mesh waterMesh;
	private Mesh surfaceMesh;

	private GameObject surfaceMeshGO;

	private Material waterMat;

	private int segments;
	[SerializeField]
	[Range(0.01f, 512.0f)]
	[Header("Segments Per Unit")]
	private float segmentsPerUnit = 0.1f;
	private int[] quadIndices = new int[] {0,1,2, 2,1,3};
	[SerializeField]
	private float surfaceThickness = 1.0f;

	/// <summary>
	/// Camera to calculate for
	/// </summary>
	[SerializeField]
	private Camera cam;
	/// <summary>
	/// Container for particles objects
	/// </summary>
	private static Transform pfxContainer;
	/// <summary>
	/// Layer for the surface, adds the object to this layer
	/// </summary>
	[SerializeField]
	private Layers layer;
	/// <summary>
	/// Frustum planes from the camera
	/// </summary>
	private Plane[] frustumPlanes;
	/// <summary>
	/// The surface collider
	/// </summary>
	private EdgeCollider2D m_collider;
	/// <summary>
	/// The transform of the gameobject
	/// </summary>
	private Transform trans;
	/// <summary>
	/// The timer used to blend to this surface
	/// </summary>
	private float blendTimer;
	[SerializeField]
	private float blendTransitionTimer = 30.0f;

	[SerializeField]
	private bool isUpdating;

	void Awake()
	{
		trans = transform;
		bottomLeft = -transform.localScale;
		topRight = transform.position + transform.localScale;

		GameObject waterMeshGO = new GameObject();
		waterMeshGO.transform.SetParent(transform);
		waterMeshGO.layer = LayerMask.NameToLayer("Water");
		waterMeshGO.transform.localPosition = Vector3.zero;
		waterMeshGO.transform.localRotation = Quaternion.identity;
		//Set up the wave surface data.
		waterMesh = new Mesh();
		waterMeshGO.AddComponent<MeshFilter>().sharedMesh = waterMesh;
		waterMat = new Material(waterMaterial);
		waterMeshGO.AddComponent<MeshRenderer>().sharedMaterial = waterMat;
		//Now create the surface mesh
		surfaceMeshGO = new GameObject();
		surfaceMeshGO.transform.SetParent(transform);
		surfaceMeshGO.layer = LayerMask.NameToLayer("Water");
		surfaceMeshGO.transform.localPosition = Vector3.zero;
		surfaceMeshGO.transform.localRotation = Quaternion.identity;
		surfaceMesh = new Mesh();
		surfaceMeshGO.AddComponent<MeshFilter>().sharedMesh = surfaceMesh;
		surfaceMeshGO.AddComponent<MeshRenderer>().sharedMaterial = surfaceMaterial;
		//Will get the amount of segments needed
		segments = Mathf.CeilToInt(segmentsPerUnit * transform.localScale.x);
		segments = Mathf.Max(2, segments);
		waterVertices = new Vector3[(4 * (segments-1))];
		waterUVs = new Vector2[(4 * (segments-1))];
		waterSurfaceVertices = new Vector3[(4 * (segments-1))];
		waterSurfaceColors = new Color[(4 * (segments-1))];
		start = bottomLeft.x;
		scale = transform.localScale.x;
		waveX = new float[segments];
		waveY = new float[segments];
		heightFieldSize = segments;
		wavePoints = new Vector2[segments];
		m_collider = gameObject.AddComponent<EdgeCollider2D>();
		//Apply the layer
		if(layer != Layers.NONE)
		{
			if(layer == Layers.Water || layer == Layers.Sand || layer == Layers.Lava)
			gameObject.layer = LayerMask.NameToLayer(layer.ToString());
			else
				gameObject.layer = LayerMask.NameToLayer("Death");
		}
		//Make sure we have a camera object to use, make sure its Main
		if(cam == null)
		{
			cam = Camera.main;
		}
	}
	
	void Start()
	{
		GameController.ResetGame += () =>
		{
			blendTimer = 0.0f;
		};
	}

	void Update()
	{
		if(cam.isActiveAndEnabled)
		{
			if(!isUpdating)
			{
				isUpdating = true;
			}
			elapsed += Time.deltaTime;
			start = trans.position.x - (trans.localScale.x * 0.5f);
			GenerateHeightField(elapsed);
			UpdateVertices();
			UpdateIndices();
		}
	}

	void UpdateVertices()
	{
		Vector3 screenTop = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0.0f));
		Vector3 screenBottom = cam.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f));
		screenTop.y = topRight.y;
		screenBottom.y = bottomLeft.y;

		int points = heightFieldSize - 1;
		float recip = 1.0f / (screenBottom.y - screenTop.y);
		for(int i = 0, n = 0; i < points; i++, n += 4)
		{
			float wavePointX = waveX[i];
			float nextWavePointX = waveX[i + 1];
			float wavePointY = waveY[i];


			waterVertices[n].x = wavePointX;
			waterVertices[n].y = wavePointY;
			waterVertices[n].z = 0;
			
			waterVertices[n + 1].x = nextWavePointX;
			waterVertices[n + 1].y = wavePointY;
			waterVertices[n + 1].z = 0;
			
			waterVertices[n + 2].x = wavePointX;
			waterVertices[n + 2].y = screenBottom.y;
			waterVertices[n + 2].z = 0;
			
			waterVertices[n + 3].x = nextWavePointX;
			waterVertices[n + 3].y = screenBottom.y;
			waterVertices[n + 3].z = 0;
			
			float mappedHeight = 1.0f-((wavePointY - screenTop.y) * recip);

			waterUVs[n].x = 0.0f;
			waterUVs[n].y = 1.0f;
			
			waterUVs[n + 1].x = 1.0f;
			waterUVs[n + 1].y = 1.0f;
			
			waterUVs[n + 2].y = 0.0f;
			waterUVs[n + 2].x = 0.0f;
			
			waterUVs[n + 3].x = 1.0f;
			waterUVs[n + 3].y = 0.0f;
			
			waterSurfaceVertices[n].x = wavePointX;
			waterSurfaceVertices[n].y = wavePointY + surfaceThickness;
			waterSurfaceVertices[n].z = -30;
			
			waterSurfaceVertices[n + 1].x = nextWavePointX;
			waterSurfaceVertices[n + 1].y = wavePointY + surfaceThickness;
			waterSurfaceVertices[n + 1].z = -30;
			
			waterSurfaceVertices[n + 2].x = wavePointX;
			waterSurfaceVertices[n + 2].y = wavePointY - surfaceThickness;
			waterSurfaceVertices[n + 2].z = -30;

			waterSurfaceVertices[n + 3].x = nextWavePointX;
			waterSurfaceVertices[n + 3].y = wavePointY - surfaceThickness;
			waterSurfaceVertices[n + 3].z = -30;

			waterSurfaceColors[n] = surfaceColour;
			waterSurfaceColors[n + 1] = surfaceColour;
			waterSurfaceColors[n + 2] = surfaceColour;
			waterSurfaceColors[n + 3] = surfaceColour;
		}
		
		waterMesh.vertices = waterVertices;
		waterMesh.uv = waterUVs;
		waterMesh.RecalculateBounds();
		surfaceMesh.vertices = waterSurfaceVertices;
		surfaceMesh.colors = waterSurfaceColors;
		surfaceMesh.RecalculateBounds();
	}

	void UpdateIndices()
	{
		int points = heightFieldSize - 1;
		int[] waterIndices = new int[6*points];
		int[] surfaceIndices = new int[6*points];
		//Now for the indices
		for(int i = 0, n = 0; i < points; i++, n += 6)
		{
			for(int j= 0; j < 6; j++)
			{
				waterIndices[n + j] = quadIndices[j] + (i * 4);
				surfaceIndices[n + j] = quadIndices[j] + (i * 4);
			}
		}

		surfaceMesh.triangles = surfaceIndices;
		waterMesh.triangles = waterIndices;
	}

	/// <summary>
	/// Returns the current height of the wave surface at point x.
	/// </summary>
	/// <returns>The height.</returns>
	/// <param name="x">the forward position</param>
	/// <param name="snappedHeight">whether to return the height of the previous point instead of interpolating</param>
	public float SurfaceHeight(float x, bool snappedHeight)
	{
		//Traverse the points until one is greater than x
		for(int i = 1; i < heightFieldSize; i++)
		{
			if(x < waveX[i])
			{
				if(snappedHeight)
				return waveY[i-1];
				else
				{
					float alpha = (x - waveX[i-1]) / (waveX[i] - waveX[i-1]);
					return Mathf.Lerp(waveY[i-1], waveY[i], alpha);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Generates the height field, using float time.
	/// </summary>
	/// <param name="time">Time.</param>
	public void GenerateHeightField(float time)
	{
		//Make sure there are enough waves
		if(waves == null)
			return;

		//Create a local float scale value because since this is uniform scaling, scaling x and y by the same amount.
		Vector3 localScale = transform.localScale;
		
		//Count of waves for later calculations
		int wc = waves.Count;

		//Firstly, create the values (using the wavedata variables) needed for each point
		for(int i = 0; i < wc; i++)
		{
			if(waves[i].waveLength > 0 && waves[i].amplitude != 0)
			{
				waves[i].frequency = 2*Mathf.PI / waves[i].waveLength;
				waves[i].phaseOffset = waves[i].speed * waves[i].frequency;
				//So we can have multiple sin waves together, effectively, chop should be divided by the amount of waves
				waves[i].q = waves[i].chop / (waves[i].amplitude * waves[i].frequency * wc);
			}
			else
			{
				waves[i].frequency = 0;
				waves[i].phaseOffset = 0;
				waves[i].q = 0;
			}
		}
		//Secondly, initialise the wavelattice points with their starting X.
		for(int j = 0; j < heightFieldSize; j++)
		{
			waveX[j] = scale * (((float)(j)/ (heightFieldSize - 1)));
			waveY[j] = 0;
		}


		float wObjScale = transform.localScale.y;

		//For each wavepoint, iterate through wave iterations and sum
		for(int i = 0; i < heightFieldSize; i++)
		{
			for(int j = 0; j < wc; j++)
			{
				WaveData d = waves[j];
				float dist = waveX[i] * d.frequency + (time * d.phaseOffset);
				waveX[i] += d.amplitude * d.q * Mathf.Cos(dist);
				waveY[i] += d.amplitude * Mathf.Sin(dist);
				wavePoints[i].x = waveX[i] / localScale.x;
				wavePoints[i].y = waveY[i] / localScale.y;
			}
		}
		m_collider.points = wavePoints;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.5f, 0.5f, 1.0f);
		Vector3 bl = transform.position;
		bl.y -= transform.localScale.y;

		Vector3 tr = transform.position;
		tr.x += transform.localScale.x;

		float p = transform.position.z;

		//Just draw
		Gizmos.DrawLine(new Vector3(bl.x, tr.y, p), new Vector3(tr.x, tr.y, p));
		Gizmos.DrawLine(new Vector3(bl.x, tr.y, p), new Vector3(bl.x, bl.y, p));
		Gizmos.DrawLine(new Vector3(bl.x, bl.y, p), new Vector3(tr.x, bl.y, p));
		Gizmos.DrawLine(new Vector3(tr.x, tr.y, p), new Vector3(tr.x, bl.y, p));
	}
}
