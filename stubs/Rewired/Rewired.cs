// Stand-in for the Rewired input library: src only imports the namespace (Weapon.cs), so it holds no API.
namespace Rewired { internal static class NamespaceMarker { } }
