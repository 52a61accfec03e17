using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A prop that breaks into pieces. Cutinator cuts its meshes cuts times over, each time every piece
/// along a random plane through its middle; pieces smaller than minimumPieceSize are not cut again.
/// The prop itself is then switched off and the pieces either burst outward (ShatterExplosion) or
/// keep the prop's motion (ShatterNoForce). It breaks once.
/// </summary>
public class Shatterable : MonoBehaviour
{
    public int cuts = 2;
    public float minimumPieceSize = 0.05f;

    /// <summary>
    /// Speed the pieces burst away from the prop's centre with in ShatterExplosion.
    /// </summary>
    public float explosionSpeed = 3f;

    private bool shattered;

    public void ShatterExplosion()
    {
        Shatter(explosionSpeed);
    }

    public void ShatterNoForce()
    {
        Shatter(0f);
    }

    private void Shatter(float burstSpeed)
    {
        if (shattered)
        {
            return;
        }
        List<GameObject> pieces = new List<GameObject> { gameObject };
        for (int i = 0; i < cuts; i++)
        {
            List<GameObject> next = new List<GameObject>();
            foreach (GameObject piece in pieces)
            {
                Renderer pieceRenderer = piece.GetComponentInChildren<Renderer>();
                Vector3 middle = pieceRenderer != null ? pieceRenderer.bounds.center : piece.transform.position;
                List<GameObject> cut = Cutinator.Slice(piece, middle, Random.onUnitSphere, minimumPieceSize);
                if (cut.Count > 0)
                {
                    next.AddRange(cut);
                }
                else
                {
                    next.Add(piece);
                }
            }
            pieces = next;
        }
        // Nothing was cut: the prop stays as it is and can still break later.
        if (pieces.Contains(gameObject))
        {
            return;
        }
        shattered = true;
        Vector3 center = transform.position;
        foreach (GameObject piece in pieces)
        {
            Rigidbody pieceBody = piece.GetComponent<Rigidbody>();
            if (pieceBody != null && burstSpeed > 0f)
            {
                Renderer pieceRenderer = piece.GetComponent<Renderer>();
                Vector3 away = (pieceRenderer != null ? pieceRenderer.bounds.center : piece.transform.position) - center;
                pieceBody.AddForce(away.normalized * burstSpeed, ForceMode.VelocityChange);
            }
        }
        gameObject.SetActive(false);
        MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(AudioManager.AudioClipsGameObjects["Sounds/shatterable_shatter"], center, 0.1f);
    }
}
