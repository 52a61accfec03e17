/*
 * Each frame places this object 0.3 units below the player object, looked up once in Start through
 * the PlayerActionsBase singleton.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
    public GameObject Player;

    void Start()
    {
        Player = MonoBehaviourSingleton<PlayerActionsBase>.Instance.gameObject;
    }

    void Update()
    {
        Vector3 position = Player.transform.position;
        position.y = position.y - 0.3f;
        transform.position = position;
    }
}
