using UnityEngine;

public class DestroyRenderer : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

        // Only the renderer is removed; the object and its colliders remain.
        Destroy(GetComponent<Renderer>());

    }

  


}
