// Stand-in for TextMeshPro: src only imports the namespace TMPro (EndlessChallenge.cs), so it holds no API.
namespace TMPro { internal static class NamespaceMarker { } }
