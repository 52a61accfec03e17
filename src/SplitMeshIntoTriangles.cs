using UnityEngine;

/// <summary>
/// Replaces this object with one physics-driven game object per triangle. Needs a MeshFilter and a
/// MeshRenderer here, and at least as many materials as submeshes.
/// </summary>
public class SplitMeshIntoTriangles : MonoBehaviour
{
    private bool hasSplit;

    private void SplitMesh()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        MeshRenderer renderer = GetComponent<MeshRenderer>();

        Mesh mesh = meshFilter.mesh; // Utworzy kopię

        Vector3[] meshVertices = mesh.vertices;
        Vector3[] meshNormals = mesh.normals;
        Vector2[] meshUv = mesh.uv;

        // Biorę pod uwagę submeshe materiałów, żeby zachować dla nich prawidłowe odzwierciedlenia
        for (int subMeshIndex = 0; subMeshIndex < mesh.subMeshCount; subMeshIndex++)
        {
            int[] subMeshTriangles = mesh.GetTriangles(subMeshIndex);

            // Zamiana submeshu na segmenty trójkątowe.
            for (int i = 0; i < subMeshTriangles.Length; i += 3)
            {
                // Rozdzielanie sceny na poszczególne trójkąty
                Vector3[] newVertices = new Vector3[3];
                Vector3[] newNormals = new Vector3[3];
                Vector2[] newUv = new Vector2[3];

                for(int trTemp = 0; trTemp < 3; ++trTemp)
                {
                    // Indexes the shared source arrays, so the mesh must have normals and UVs as
                    // long as its vertices.
                    int vertexIndex = subMeshTriangles[i + trTemp];
                    newVertices[trTemp] = meshVertices[vertexIndex];
                    newUv[trTemp] = meshUv[vertexIndex];
                    newNormals[trTemp] = meshNormals[vertexIndex];
                }
                // Utworzenie nowego trójkąta
                Mesh newMesh = new Mesh();

                newMesh.vertices = newVertices;
                newMesh.normals = newNormals;
                newMesh.uv = newUv;

                // Each triangle is listed twice with opposite winding, so it renders from both
                // sides: 6 indices over 3 vertices.
                newMesh.triangles = new int[] { 0, 1, 2, 2, 1, 0 };

                GameObject go = new GameObject("Triangle " + (i / 3));
                
                // Pozycja trójkąta na scenie
                go.transform.position = transform.position;
                go.transform.rotation = transform.rotation;

                // The Debris layer is what PlayerDebrisReaction checks on trigger enter.
                go.layer = LayerMask.NameToLayer("Debris");

                // Dodanie odzwierciedlenia
                go.AddComponent<MeshRenderer>().material = renderer.materials[subMeshIndex];

                // Dodanie mesha trójkąta
                go.AddComponent<MeshFilter>().mesh = newMesh;

                // Dodanie możliwości fizycznych
                go.AddComponent<BoxCollider>();
                // The impulse starts from this object's origin with radius 30 and no upward
                // modifier, so pieces fly outward from the centre.
                go.AddComponent<Rigidbody>().AddExplosionForce(1.0f, transform.position, 30 ,0.0f ,ForceMode.Impulse);

                // Zniszcz trójkąt po 5-10 sekundach
                Destroy(go ,5 + Random.Range(0.0f, 5.0f));
            }
        }
        // Wyłączenie poprzedniego mesha. (nie wymagany, jeżeli obiekt jest niszczony tuż po podziale :)
        renderer.enabled = false;
        Destroy(gameObject);           
    }

    void Update ()
    {
        if(!hasSplit && Input.GetKey(KeyCode.T))
        {
            SplitMesh();
            // The flag stops a held T key from splitting again before Destroy takes effect.
            hasSplit = true;
        }
	}
}
