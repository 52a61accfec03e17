/// <summary>
/// How an object is operated: one hand, both hands, only the right hand, or only the left.
/// </summary>
public enum OperationHandling
{
    OneHanded,
    DualHanded,
    OnlyRight,
    OnlyLeft
}
