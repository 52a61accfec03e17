/*
 * Waits five frames, then attaches the GunPickup on this object to TargetTransform with the
 * configured offsets. It does so only if both exist. After that, it removes this component,
 * whether or not an attachment happened.
 */
using UnityEngine;

public class AttachToEnemy : MonoBehaviour 
{
    public Transform TargetTransform;
    public Vector3 PositionOffset = Vector3.zero;
    public Vector3 RotationOffset = Vector3.zero;

    private int updateTimer = 5;

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (updateTimer > 0)
            updateTimer -= 1;
        else
        {
            GunPickup gun = GetComponent<GunPickup>();
            if (gun != null && TargetTransform != null)
            {
                gun.AttachToEnemy(TargetTransform, PositionOffset, Quaternion.Euler(RotationOffset), 0f, true);
            }
            Destroy(this);
        }
	}
}
