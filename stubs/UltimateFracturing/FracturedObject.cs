// Stand-in for the fracturing asset's FracturedObject component: keeps the settings it is given; no mesh is fractured.
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
    public bool GenerateChunkConnectionInfo;
    public bool ShowChunkColoredRandomly;
    public bool SaveMeshDataToAsset;
    public Material SplitMaterial;
    public string MeshAssetDataFile;
    public GameObject SourceObject;
    public bool AlwaysComputeColliders;
}
