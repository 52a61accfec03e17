/// <summary>
/// Base for scene singletons. Instance is the live object of type T, found in the scene on first use
/// (null when there is none); Init runs once for it, before its first use.
/// </summary>
public class MonoBehaviourSingleton<T> : GameSystem where T : MonoBehaviourSingleton<T>
{
    private static T instance;
    private bool initialized;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                Register(FindObjectOfType<T>());
            }
            return instance;
        }
    }

    private static void Register(T candidate)
    {
        instance = candidate;
        if (candidate != null && !candidate.initialized)
        {
            candidate.initialized = true;
            candidate.Init();
        }
    }

    public virtual void Init()
    {
    }

    public virtual void Awake()
    {
        if (instance == null)
        {
            Register((T)this);
        }
    }

    public virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
