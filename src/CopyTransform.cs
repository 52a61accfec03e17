using UnityEngine;

/// <summary>
/// Copies only the position of Parent each frame, not rotation or scale.
/// </summary>
public class CopyTransform : MonoBehaviour {
    public GameObject Parent = null;
	
	// Update is called once per frame
	void Update () 
    {
        if (Parent != null)
        {
            gameObject.transform.position = Parent.transform.position;
        }
	}
}
