/*
 * Renders a 2D strip of water, sand, lava or acid as two meshes on child objects: a body filled
 * from the wave line down, and a coloured band along the wave line. Awake sizes every array from
 * segmentsPerUnit times the x scale, adds a trigger collider, picks the physics layer, and fills a
 * shared splash-effect container once. Each frame the collider is on camera (always, in the
 * editor), Update advances time, GenerateHeightField sums the waves into waveX and waveY, then
 * UpdateVertices and UpdateIndices rebuild both meshes from those arrays. Trigger enter and exit
 * spawn pooled splash effects, with sound for water and lava.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class EnvironmentWaveSurface : MonoBehaviour
{

	[System.Serializable]
	public class WaveData
	{
		public float waveLength;
		public float amplitude;
		public float speed;
		public float chop;
		[HideInInspector]
		public float frequency, phaseOffset, q;
	}

	// collection of waves to be applied
	public List<WaveData> waves;

	// height field output data
	[HideInInspector]
	public float[] waveX = new float[64];

	[HideInInspector]
	public float[] waveY = new float[64];

	[HideInInspector]
	public int heightFieldSize = 64;

	// internal variables
	private float elapsed, scale, start;

	private Vector3[] waterVertices;
	private Vector2[] waterUVs;
	private Vector3[] waterSurfaceVertices;
	private Vector2[] waterSurfaceUVs;
	private Color[] waterSurfaceColors;

	[SerializeField] private Color surfaceColour;
	[SerializeField] private Material surfaceMaterial;
	[SerializeField] private Material waterMaterial;

	private Mesh waterMesh, surfaceMesh;

	private int segments;

	public float baseScale = 1.5f;

	private Camera cam;

	[SerializeField] private float surfaceThickness = 1;
	[Header("Segments Per Unit")]
	[SerializeField, Range(0.01f, 512)]
	private float segmentsPerUnit = 0.1f;

	private static Transform pfxContainer;

	[SerializeField] private Layers layer;

	private Plane[] frustumPlanes;

	private Collider2D m_collider;

	private Vector2 bottomLeft = new Vector2();
	private Vector2 topRight = new Vector2();

	[SerializeField] private bool isUpdating;

	void Awake()
    {
		// bottomLeft.y becomes the negated y scale, which UpdateVertices uses as the local bottom
		// of the body mesh.
		bottomLeft = -transform.localScale;
		topRight = transform.position + transform.localScale;

		//water setup
		GameObject waterRenders = new GameObject();
		waterRenders.transform.SetParent(transform);
		waterRenders.transform.localPosition = Vector3.zero;
		waterRenders.transform.localRotation = Quaternion.identity;
		waterMesh = new Mesh();
		waterRenders.AddComponent<MeshFilter>().sharedMesh = waterMesh;
		waterRenders.AddComponent<MeshRenderer>().sharedMaterial = waterMaterial;

		//wave surface setup
		waterRenders = new GameObject();
		waterRenders.transform.SetParent(transform);
		waterRenders.transform.localPosition = Vector3.zero;
		waterRenders.transform.localRotation = Quaternion.identity;
		surfaceMesh = new Mesh();
		waterRenders.AddComponent<MeshFilter>().sharedMesh = surfaceMesh;
		waterRenders.AddComponent<MeshRenderer>().sharedMaterial = surfaceMaterial;

		// Example: segmentsPerUnit 0.1 and x scale 35 give ceil(3.5) = 4 points, so 3 quads and 12
		// vertices; results below 2 are raised to 2 so at least one quad exists.
		segments = Mathf.CeilToInt(segmentsPerUnit * transform.localScale.x);
		segments = Mathf.Max(2, segments);
		// Each segment gets four vertices of its own, none shared with its neighbour, hence 4 ×
		// (segments - 1).
		waterVertices = new Vector3[4 * (segments - 1)];
		waterUVs = new Vector2[4 * (segments - 1)];
		waterSurfaceVertices = new Vector3[4 * (segments - 1)];
		waterSurfaceColors = new Color[4 * (segments - 1)];

		start = bottomLeft.x;        // left
		scale = transform.localScale.x;     // width

		//wave initialisation
		waveX = new float[segments];
		waveY = new float[segments];
		heightFieldSize = segments;

		m_collider = gameObject.AddComponent<BoxCollider2D>();
		// With the default 1×1 box, this offset puts the box right of and below the pivot,
		// spanning the x and y scale, the same area OnDrawGizmos outlines.
		m_collider.offset = new Vector2(0.5f, -0.5f);
		m_collider.isTrigger = true;
		// Water, Sand and Lava each use the physics layer of the same name; Acid, the only other
		// value, goes on "Death".
		if (layer == Layers.Water || layer == Layers.Sand || layer == Layers.Lava)
			gameObject.layer = LayerMask.NameToLayer(layer.ToString());
		else
			gameObject.layer = LayerMask.NameToLayer("Death");

		cam = Camera.main;

		// pfxContainer is static, so only the first instance builds it; five of each of the four
		// effect prefabs are created under it and handed straight to PoolManager.Recycle.
		if (pfxContainer == null)
		{
			pfxContainer = new GameObject
			{
				name = "WaterSplashPFXContainer"
			}.transform;

			for (int i = 0; i < 5; i++)
			{
				PoolManager.Recycle(PoolManager.ForceCreate(GameController.instance.acidPFXPrefab, pfxContainer));
				PoolManager.Recycle(PoolManager.ForceCreate(GameController.instance.lavaPFXPrefab, pfxContainer));
				PoolManager.Recycle(PoolManager.ForceCreate(GameController.instance.waterPFXPrefab, pfxContainer));
				PoolManager.Recycle(PoolManager.ForceCreate(GameController.instance.sandPFXPrefab, pfxContainer));
			}
		}
	}

	void Update()
	{
		if (cam.isActiveAndEnabled)
		{
			// On device the wave stops animating once the collider bounds leave the camera;
			// isUpdating shows which state it is in.
			if (Application.isEditor || CameraScript.instance.CheckPointInCamera(m_collider.bounds))
			{
				isUpdating = true;

				elapsed += Time.deltaTime;
				start = transform.position.x - transform.localScale.x * 0.5f;
				GenerateHeightField(elapsed);
				UpdateVertices();
				UpdateIndices();
			}
            else
            {
				isUpdating = false;
			}
		}
	}


	void UpdateVertices()
	{
		// Only the y of these two points is used, and both are overwritten below, so the camera
		// position has no effect on the mesh.
		Vector3 globalTopLeft = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		Vector3 globalBotRight = cam.ScreenToWorldPoint(new Vector3(0, 0, 0));
		globalTopLeft.y = topRight.y;
		globalBotRight.y = bottomLeft.y;
		int points = heightFieldSize - 1;   // number of quads
		float yReciprocal = 1f / (globalBotRight.y - globalTopLeft.y);
		int i = 0, j = 0;
		while (i < points)
		{
			float x1 = waveX[i], x2 = waveX[i + 1];
			// Both top vertices take the left point's height, so each segment's top edge is flat
			// and the surface is stepped, not sloped.
			float y = waveY[i];

			waterVertices[j].Set(x1, y, 0);
			waterVertices[j + 1].Set(x2, y, 0);
			waterVertices[j + 2].Set(x1, globalBotRight.y, 0);
			waterVertices[j + 3].Set(x2, globalBotRight.y, 0);

			float ratio = 1 - (y - globalTopLeft.y) * yReciprocal;

			waterUVs[j].Set(0, 1);
			waterUVs[j + 1].Set(1, 1);
			waterUVs[j + 2].Set(0, 0);
			waterUVs[j + 3].Set(1, 0);


			// The band is 2 × surfaceThickness tall, centred on the wave line, and set at z -0.1
			// against the body's 0.
			waterSurfaceVertices[j].Set(x1, y + surfaceThickness, -0.1f);
			waterSurfaceVertices[j + 1].Set(x2, y + surfaceThickness, -0.1f);
			waterSurfaceVertices[j + 2].Set(x1, y - surfaceThickness, -0.1f);
			waterSurfaceVertices[j + 3].Set(x2, y - surfaceThickness, -0.1f);


			waterSurfaceColors[j] = surfaceColour;
			waterSurfaceColors[j + 1] = surfaceColour;
			waterSurfaceColors[j + 2] = surfaceColour;
			waterSurfaceColors[j + 3] = surfaceColour;

			i++;
			j += 4;
		}

		// Vertices are assigned before triangles; counts never change after Awake, so the indices
		// already on the mesh stay in range.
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
		// Vertex order per quad is top-left, top-right, bottom-left, bottom-right; quad i adds 4i,
		// so the second quad uses 4,5,6,6,5,7.
		int[] quadIndices = { 0, 1, 2, 2, 1, 3 };    // two tris
		int[] wavesIndices = new int[6 * points];
		int[] surfaceIndices = new int[6 * points];   // SURFACE

		int i = 0, j = 0;
		while (i < points)
		{
			// update indices
			for (int k = 0; k < 6; k++)
			{
				wavesIndices[j + k] = quadIndices[k] + i * 4;
				surfaceIndices[j + k] = quadIndices[k] + i * 4;   // SURFACE
			}
			i++;
			j += 6;
		}

		surfaceMesh.triangles = surfaceIndices;   // SURFACE
		waterMesh.triangles = wavesIndices;
	}

	/// <summary>
	/// Scans for the first point whose x is past the query. Snapped returns the left point's
	/// height, matching the stepped mesh top; otherwise it interpolates. Example: x 0, 5, 10 with
	/// heights 1, 3, 2 and query 2.5 gives ratio 0.5 and height 2. Queries past the last point
	/// return 0; x is in the same local range as waveX.
	/// </summary>
	public float SurfaceHeight(float x, bool snappedHeight)
	{
		int i;
		for (i = 1; i < heightFieldSize; i++)
		{
			if (x < waveX[i])
			{
				if (snappedHeight)
				{
					return waveY[i - 1];
				}
				else
				{
					float ratio = ((x - waveX[i - 1]) / (waveX[i] - waveX[i - 1]));
					return Mathf.Lerp(waveY[i - 1], waveY[i], ratio);
				}
			}
		}
		return 0.0f;
	}

	public void GenerateHeightField(float time)
	{
		if (waves == null)
			return;
		foreach (WaveData wave in waves)
		{
			if (wave.waveLength > 0)
			{
				// Example: wavelength 4 gives frequency ≈ 1.571; speed 2 then gives phaseOffset ≈
				// 3.14, the phase advance in radians per second.
				wave.frequency = 2.0f * Mathf.PI / wave.waveLength;
				wave.phaseOffset = wave.speed * wave.frequency;
				// q scales the horizontal shift (the chop) and is split across the wave count. A
				// wave with no amplitude shifts nothing.
				wave.q = wave.amplitude != 0 ? wave.chop / (wave.amplitude * wave.frequency * waves.Count) : 0;
			}
			else
			{
				// Zero or negative wavelength leaves angle at 0, so the wave adds amplitude ×
				// sin(0) = 0 and no horizontal shift.
				wave.frequency = 0;
				wave.phaseOffset = 0;
				wave.q = 0;
			}
		}
		for (int i = 0; i < heightFieldSize; i++)
		{
			// Points are reset to even spacing from 0 to scale every call, so waves never build up
			// across frames. Example: scale 10 with 3 points gives 0, 5, 10.
			waveX[i] = scale * (i / ((float)heightFieldSize - 1.0f));
			waveY[i] = 0f;
		}
		float originalY = transform.localScale.y;
		for (int i = 0; i < heightFieldSize; i++)
		{
			for (int j = 0; j < waves.Count; j++)
			{
				WaveData wave = waves[j];
				// angle reads waveX[i] after earlier waves in the list have shifted it, so the
				// order of waves changes the result.
				float angle = waveX[i] * wave.frequency + time * wave.phaseOffset;

				// Gerstner-style motion: each wave moves the point sideways by amplitude × q × cos
				// and up by amplitude × sin.
				waveX[i] += wave.amplitude * wave.q * Mathf.Cos(angle);
				waveY[i] += wave.amplitude * Mathf.Sin(angle);
			}
		}

	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.5f, 0.5f, 1.0f);

		// Treats the pivot as the top-left corner, extending x scale right and y scale down.
		Vector3 botL = transform.position;
		botL.y -= transform.localScale.y;

		Vector3 topR = transform.position;
		topR.x += transform.localScale.x;

		float zLevel = transform.position.z;

		Gizmos.DrawLine(new Vector3(botL.x, topR.y, zLevel), new Vector3(topR.x, topR.y, zLevel));
		Gizmos.DrawLine(new Vector3(botL.x, topR.y, zLevel), new Vector3(botL.x, botL.y, zLevel));
		Gizmos.DrawLine(new Vector3(botL.x, botL.y, zLevel), new Vector3(topR.x, botL.y, zLevel));
		Gizmos.DrawLine(new Vector3(topR.x, topR.y, zLevel), new Vector3(topR.x, botL.y, zLevel));
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		GameObject pfx = null;

		// Effects appear at the entering collider's x, on this object's y, the top edge of the
		// strip.
		Vector3 ppos = col.transform.position;
		ppos.y = transform.position.y;

		switch (layer)
		{
			case Layers.Sand:
				if (GameController.instance.sandPFXPrefab != null)
					pfx = PoolManager.GetGameObject(GameController.instance.sandPFXPrefab, ppos, pfxContainer);
				break;
			case Layers.Water:
				if (GameController.instance.waterPFXPrefab != null)
				{
					pfx = PoolManager.GetGameObject(GameController.instance.waterPFXPrefab, ppos, pfxContainer);
					AudioController.Play("Splash_In", ppos);
				}
				break;
			case Layers.Lava:
				if (GameController.instance.lavaPFXPrefab != null)
				{
					pfx = PoolManager.GetGameObject(GameController.instance.lavaPFXPrefab, ppos, pfxContainer);
					AudioController.Play("Fireball_Enter", ppos);
				}
				break;
			case Layers.Acid:
				if (GameController.instance.acidPFXPrefab != null)
					pfx = PoolManager.GetGameObject(GameController.instance.acidPFXPrefab, ppos, pfxContainer);
				break;
		}

		// Each case null-checks its prefab first; the effect is returned through GameController
		// after 3 seconds.
		if (pfx != null)
			GameController.instance.RecyclePFXAfterSeconds(pfx, 3);
	}

	/// <summary>
	/// Mirrors OnTriggerEnter2D, with the exit sounds for water and lava.
	/// </summary>
	private void OnTriggerExit2D(Collider2D col)
	{
		GameObject pfx = null;
		Vector3 ppos = col.transform.position;
		ppos.y = transform.position.y;

		switch (layer)
		{
			case Layers.Sand:
				if (GameController.instance.sandPFXPrefab != null)
					pfx = PoolManager.GetGameObject(GameController.instance.sandPFXPrefab, ppos, pfxContainer);
				break;
			case Layers.Water:
				if (GameController.instance.waterPFXPrefab != null)
				{
					pfx = PoolManager.GetGameObject(GameController.instance.waterPFXPrefab, ppos, pfxContainer);
					AudioController.Play("Splash_Out", ppos);
				}
				break;
			case Layers.Lava:
				if (GameController.instance.lavaPFXPrefab != null)
				{
					pfx = PoolManager.GetGameObject(GameController.instance.lavaPFXPrefab, ppos, pfxContainer);
					AudioController.Play("Fireball_Exit", ppos);
				}
				break;
			case Layers.Acid:
				if (GameController.instance.acidPFXPrefab != null)
					pfx = PoolManager.GetGameObject(GameController.instance.acidPFXPrefab, ppos, pfxContainer);
				break;
		}

		if (pfx != null)
			GameController.instance.RecyclePFXAfterSeconds(pfx, 3);
	}

	private IEnumerator RecyclePFXAfterSeconds(GameObject obj, float seconds)
	{
		yield return new WaitForSecondsRealtime(seconds);
		PoolManager.Recycle(obj);
	}

	private enum Layers
	{
		Water,
		Sand,
		Lava,
		Acid
	}
}
