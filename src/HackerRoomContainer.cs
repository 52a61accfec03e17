using UnityEngine;

public class HackerRoomContainer : MonoBehaviour
{
    public GameObject StaticGeometry;
    public GameObject DynamicObjects;
    public GameObject TeleportMarker;

    /// <summary>
    /// Stays -1 until assigned; a value set in the Inspector overrides it.
    /// </summary>
    public int ID = -1;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
