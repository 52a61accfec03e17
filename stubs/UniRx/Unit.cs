// Stand-in for UniRx: src only imports the namespace (no Rx member is called), so only its Unit value type is here.
namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default;
    }
}
