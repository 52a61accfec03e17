/*
 * Builds a tube-shaped trail mesh behind a moving parent. Rings of sides vertices go into
 * fixed-size circular arrays, and each new ring is joined to the previous one by quads, so the
 * oldest rings are overwritten once the arrays fill. Each Update either adds a ring, once the
 * parent has moved farther than sectionLength, or slides the newest ring along with it. It then
 * rebuilds both child meshes from the same arrays.
 */
using UnityEngine;

public class TrailBuilder : MonoBehaviour
{
	[SerializeField]
	protected Transform parent;

	protected Mesh mesh;
	protected Mesh mesh2;
	protected GameObject trail;
	protected GameObject trail2;
	protected Vector3 originalPosition;
	protected Vector3 lastParentPosition;
	protected Vector3 currentParentPosition;
	protected Vector3 lastStretchPosition;

	protected float shaderFadeEnd;


	[Range(2.0f, 10.0f), SerializeField]
	protected int sides = 4;
	[SerializeField]
	protected float circumradius = 0.028f;
	[SerializeField]
	protected float sectionLength = 0.02f;
	[SerializeField]
	protected float fragmentLifetime = 0.2f;

    //tables
    protected int MAX_FRAGMENTS = 50;
	protected Vector3[] vertices;
	protected int[] triangles;
	protected Vector2[] uvs;
	protected Vector3[] normals;

	protected Vector3[] centerpoints;

	//indexes for tables
	protected short vertIndex = 0;
	protected short triIndex = 0;
	protected short uvIndex = 0;
	protected short normIndex = 0;
	protected short centIndex = 0;

	protected Vector3 tempV3;

	protected float fragmentUpdateDelay = 0.1f;

	/// <summary>
	/// Expects children named First Pass and Second Pass, each with a MeshFilter; the tables are
	/// sized from sides as it stands at this point.
	/// </summary>
	protected virtual void Awake()
	{
		mesh = new Mesh();
		mesh2 = new Mesh();

		trail = transform.Find("First Pass").gameObject;
		trail2 = transform.Find("Second Pass").gameObject;

		transform.Find("First Pass").GetComponent<MeshFilter>().mesh = mesh;
		transform.Find("Second Pass").GetComponent<MeshFilter>().mesh = mesh2;

		CreateTables();

		tempV3 = Vector3.zero;
		originalPosition = transform.position;

    }

	// Use this for initialization
	protected void Start () {
		// Unpin must run first, because it records the parent positions and resets this transform.
		// Two rings are created because LinkFragment joins the newest ring to the one before it.
		Unpin();
		CreateFragment();
		CreateFragment();
		LinkFragment();
		RebuildMesh();
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		if (parent != null)
		{
			// UpdateFragments shifts lastParentPosition each frame, so this measures the parent's
			// movement since that recorded position; movement beyond sectionLength starts a new
			// ring.
			float dist = Vector3.Distance(parent.position, lastParentPosition);
			if (dist > sectionLength)
			{
				CreateFragment();
				LinkFragment();
			}
			else
			{
				StretchLastFragment();
			}
		}

		UpdateFragments();
		RebuildMesh();
	}

	protected virtual void CreateTables()
	{
		// With sides 4 and 50 fragments, this gives 200 vertices and 4*6*49 = 1176 triangle
		// indices: six per side for each of the 49 joins between consecutive rings.
		vertices = new Vector3[sides * MAX_FRAGMENTS];
		triangles = new int[sides * 6 * (MAX_FRAGMENTS - 1)];
		uvs = new Vector2[sides * MAX_FRAGMENTS];
		normals = new Vector3[sides * MAX_FRAGMENTS];

		centerpoints = new Vector3[MAX_FRAGMENTS];
	}

	public void SetParent(Transform parent)
	{
		transform.parent = parent;
		this.parent = parent;
	}

	public void ChangeSettings(int sides, float circumradius, float sectionLength, float fragmentLifetime)
	{
		this.sides = sides;
		this.circumradius = circumradius;
		this.sectionLength = sectionLength;
		this.fragmentLifetime = fragmentLifetime;
	}

	protected virtual void CreateFragment()
	{
		Matrix4x4 matrix = Matrix4x4.TRS(parent.position, parent.rotation, Vector3.one);

		//generate vertices in the form of a ring
        centIndex++;
        if (centIndex >= centerpoints.Length)
            centIndex = 0;

        // centIndex is advanced before writing, so it always points at the newest ring's center,
        // which UpdateFragments uses for the destroy distance.
        centerpoints[centIndex] = parent.position;


        lastStretchPosition = parent.position;

		for (int i = 0; i < sides; i++)
		{
			// The angle is offset by half a step; with sides 4 the angles are 45, 135, 225 and 315
			// degrees, putting the corners of a square about 0.0198 from the center for
			// circumradius 0.028.
			float angle = Mathf.PI / sides + i * (Mathf.PI * 2.0f / sides);
			tempV3.x = circumradius * Mathf.Sin(angle);
			tempV3.y = circumradius * Mathf.Cos(angle);
			tempV3.z = 0;

			vertices[vertIndex] = matrix.MultiplyPoint3x4(tempV3);
			vertIndex++;
			if (vertIndex >= vertices.Length)
				vertIndex = 0;
		}

		for (int i = 0; i < sides; i++)
		{
   			uvs[uvIndex] = Vector2.zero;
			normals[normIndex] = Vector2.one;
			uvIndex++;
			if (uvIndex >= uvs.Length)
				uvIndex = 0;

			normIndex++;
			if (normIndex >= normals.Length)
				normIndex = 0;
		}
	}

	protected Vector3 CalculateNormal(Vector3 A, Vector3 B, Vector3 C)
	{
		Vector3 Delta1 = B - A;
		Vector3 Delta2 = C - A;
		Vector3 CalculatedNormal;
		CalculatedNormal.x = Delta1.y * Delta2.z - Delta1.z * Delta2.y;
		CalculatedNormal.y = Delta1.z * Delta2.x - Delta1.x * Delta2.z;
		CalculatedNormal.z = Delta1.x * Delta2.y - Delta1.y * Delta2.x;
		return CalculatedNormal;
	}

	protected virtual void LinkFragment()
	{
		int start, start2;
		// vertIndex points just past the newest ring, so this is the start of the ring before it.
		// With sides 4 and 200 vertices, vertIndex 8 gives 0 and vertIndex 4 gives 196.
		int last_fragment_start = vertIndex >= sides * 2 ? vertIndex - sides * 2 : vertices.Length - sides*2 + vertIndex;

		for (int i = 0; i < sides - 1; i++)
		{
			start = last_fragment_start + i;
			start2 = start + sides;

			start2 = start2 >= vertices.Length ? start2 - vertices.Length : start2;

			AddTriangle(start, start2, start2 + 1);
			AddTriangle(start2 + 1, start + 1, start);

		}
		// The last quad closes the tube by joining each ring's last vertex to its first. With
		// sides 4 and start 3, start2 is 7 and the triangles are (3,7,4) and (4,0,3).
		start = last_fragment_start + sides - 1;
		start2 = start + sides;
		start2 = start2 >= vertices.Length ? start2 - vertices.Length : start2;

		AddTriangle(start, start2, start2 - sides + 1);
		AddTriangle(start2 - sides + 1, start - sides + 1, start);
	}

	protected virtual void StretchLastFragment()
	{
		// Moves the newest ring by the parent's movement since the last create or stretch, so the
		// end of the trail follows the parent without using up a ring.
		Vector3 deltaPos = (parent.position - lastStretchPosition);

		for (int j = 1; j < sides + 1; j++)
		{
            int index = vertIndex - j < 0 ? vertices.Length + vertIndex - j : vertIndex - j;
			vertices[index] = vertices[index] + deltaPos;
		}

		lastStretchPosition = parent.position;
	}

	protected virtual void UpdateFragments()
	{
		if (parent != null)
		{
			lastParentPosition = currentParentPosition;
			currentParentPosition = parent.position;

			trail.GetComponent<Renderer>().material.SetVector("_Parent", new Vector4(parent.position.x, parent.position.y, parent.position.z, 1));
			trail2.GetComponent<Renderer>().material.SetVector("_Parent", new Vector4(parent.position.x, parent.position.y, parent.position.z, 1));

			float distance = Vector3.Distance(parent.position, originalPosition);
			if (distance < shaderFadeEnd)
			{
				// The distance is lowered by one and clamped. With shaderFadeEnd 5, a distance of
				// 3 sets _PEnd to 2, and a distance of 0.5 sets it to 0.1.
				distance = Mathf.Clamp(distance - 1, 0.1f, shaderFadeEnd);

				trail.GetComponent<Renderer>().material.SetFloat("_PEnd", distance);
				trail2.GetComponent<Renderer>().material.SetFloat("_PEnd", distance);
			}
		}
		else
		{
			// With no parent, the shader's parent point keeps moving 0.5 units per frame, scaled
			// by timeScale, along the last movement direction. The trail is destroyed once that
			// point is more than shaderFadeEnd from the newest ring's center.
			tempV3 = (currentParentPosition - lastParentPosition).normalized * 0.5f * Time.timeScale;
			currentParentPosition = currentParentPosition + tempV3;

			lastParentPosition = lastParentPosition + tempV3;
			trail.GetComponent<Renderer>().material.SetVector("_Parent", new Vector4(currentParentPosition.x, currentParentPosition.y, currentParentPosition.z, 1));
			trail2.GetComponent<Renderer>().material.SetVector("_Parent", new Vector4(currentParentPosition.x, currentParentPosition.y, currentParentPosition.z, 1));

			if (Vector3.Distance(centerpoints[centIndex], currentParentPosition) > shaderFadeEnd)
			{
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Uploads the full arrays every frame, including slots not yet written; both meshes get
	/// identical data, one for each child renderer.
	/// </summary>
	protected void RebuildMesh()
	{
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;

		mesh.normals = normals;

		mesh2.Clear();
		mesh2.vertices = vertices;
		mesh2.triangles = triangles;
		mesh2.uv = uvs;
		mesh2.normals = normals;
	}

	protected void AddTriangle(int a, int b, int c)
	{
		triangles[triIndex] = a;
		triIndex++;
		triangles[triIndex] = b;
		triIndex++;
		triangles[triIndex] = c;
		triIndex++;

		if (triIndex >= triangles.Length)
			triIndex = 0;
	}

	protected virtual void Unpin()
	{
		if (parent == null)
		{
			Debug.LogWarning("No parent assigned for trail!");
		}

		lastParentPosition = parent.position;
		currentParentPosition = parent.position;
		lastStretchPosition = parent.position;

		// Caches the material's starting _PEnd as the fade distance before UpdateFragments begins
		// overwriting it.
		shaderFadeEnd = trail.GetComponent<Renderer>().material.GetFloat("_PEnd");

		transform.parent = Folders.Trails;

		// Resets to the world origin with identity rotation and unit scale, because the vertices
		// are already computed in world space from the parent's matrix.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one;

	}
}
