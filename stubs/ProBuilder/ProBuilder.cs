// Stand-ins for ProBuilder's pb_Object and pb_Shape_Generator: CubeGenerator makes a GameObject with a
// plain box mesh, a MeshRenderer and a pb_Object whose id is the GameObject's instance id.
using UnityEngine;

public class pb_Object : MonoBehaviour
{
    public int id => gameObject.GetInstanceID();
}

public static class pb_Shape_Generator
{
    public static pb_Object CubeGenerator(Vector3 size)
    {
        var go = new GameObject("Cube");
        var h = size * 0.5f;
        var v = new Vector3[8];
        for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z);
        var mesh = new Mesh { name = "pb_Cube" };
        mesh.vertices = v;
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        mesh.RecalculateBounds();
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<MeshRenderer>();
        return go.AddComponent<pb_Object>();
    }
}
