// Stand-in for EZObjectPools: src only imports the namespace (pooling goes through the game's own PoolerScript), so the pool type is empty.
namespace EZObjectPools
{
    public class EZObjectPool : UnityEngine.MonoBehaviour { }
}
