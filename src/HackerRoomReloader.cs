/*
 * On Awake, when more than one scene is loaded, loads build index 0 on its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class HackerRoomReloader : MonoBehaviour
{
    public void Awake()
    {
        if (SceneManager.sceneCount > 1)
        {
            Application.LoadLevel(0);
        }
    }
}
