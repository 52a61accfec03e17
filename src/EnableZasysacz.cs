/*
 * On Start, makes the DiskDrive on this object or its children re-arm after each load.
 */
using UnityEngine;

public class EnableZasysacz : MonoBehaviour
{
    void Start()
    {
       var diskDrive = GetComponentInChildren<DiskDrive>();
       diskDrive.AlwaysEnable = true;
    }

    void Update()
    {
    }
}
