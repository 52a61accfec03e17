/*
 * An edit-mode component holding only a target GameObject reference.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HideTargetDuringLightmapBaking : MonoBehaviour
{
    public GameObject target;
}
