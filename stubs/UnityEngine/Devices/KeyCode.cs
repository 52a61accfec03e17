// Stand-in for the Unity engine's KeyCode: the engine's key numbering.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Comma = 44, Period = 46, Equals = 61, RightBracket = 93, G = 103, J = 106, K = 107,
        P = 112, T = 116, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }
}
