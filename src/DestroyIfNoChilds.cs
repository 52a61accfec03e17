using UnityEngine;

/// <summary>
/// Destroys its object once all of its children are gone, e.g. a broken glass whose shards have
/// all been removed.
/// </summary>
public class DestroyIfNoChilds : MonoBehaviour
{
    private void Update()
    {
        if (transform.childCount == 0)
        {
            Destroy(gameObject);
        }
    }
}
