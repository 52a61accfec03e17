using UnityEngine;

/// <summary>
/// Switches between the local ambients of a level: the ambient with the given id is switched on
/// and the others off.
/// </summary>
public class LocalAmbientSwitcher : MonoBehaviour
{
    public enum LocalAmbientId
    {
        A,
        B
    }

    /// <summary>
    /// Indexed by LocalAmbientId.
    /// </summary>
    public GameObject[] localAmbients = new GameObject[0];

    public void activateLocalAmbient(LocalAmbientId id)
    {
        for (int i = 0; i < localAmbients.Length; i++)
        {
            localAmbients[i].SetActive(i == (int)id);
        }
    }
}
