/*
 * Loads a named scene additively, waits in Update until it is loaded, then takes its _Root object,
 * renames it, moves it into the previously active scene under this transform and unloads the
 * sub-scene. LoadScene and UnloadScene check IsSceneLoaded and WaitingForSceneLoad so that a load
 * and an unload cannot overlap, and UnloadScene destroys only the kept root. Runs in edit mode
 * too.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class SceneSlot : MonoBehaviour
{
	public GameObject Root;
	public string Scene = string.Empty;
    public bool IsSceneLoaded { get; private set; }
    public bool WaitingForSceneLoad { get; private set; }

    private const string _root = "_Root";
	private Scene MainScene;
	private Scene SubScene;

	public void Awake()
	{
		WaitingForSceneLoad = false;
    }

	public void Update()
	{
		if (WaitingForSceneLoad == true && SubScene.isLoaded == true)
		{
			WaitingForSceneLoad = false;

			SceneManager.SetActiveScene(SubScene);
			Root = GameObject.Find(_root);
			// With Scene "Kitchen" the name becomes _Root(Kitchen), so a later Find for _Root will
			// not pick up an already adopted root.
			Root.name = _root + "(" + Scene + ")";
			SceneManager.MoveGameObjectToScene(Root, MainScene);
			Root.transform.SetParent(this.transform);
			Root.transform.ResetLocalTransform();

			SceneManager.SetActiveScene(MainScene);
			SceneManager.UnloadScene(Scene);

			IsSceneLoaded = true;
        }
    }

    public void LoadScene()
    {
        if (IsSceneLoaded == false && WaitingForSceneLoad == false)
        {
            SceneManager.LoadScene(Scene, LoadSceneMode.Additive);
			// An additive load finishes later, so the active scene read here is still the caller's
			// scene.
			MainScene = SceneManager.GetActiveScene();
			SubScene = SceneManager.GetSceneByName(Scene);
            WaitingForSceneLoad = true;
        }
    }

    public void UnloadScene()
    {
        if (IsSceneLoaded == true && WaitingForSceneLoad == false)
        {
            DestroyImmediate(Root);
            Root = null;
            IsSceneLoaded = false;
        }
    }
}
