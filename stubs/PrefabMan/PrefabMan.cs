// Stand-in for the outside PrefabMan nested-prefab editor tool: src only imports the namespace
// (HideShadowsDuringLightmapBaking.cs, HideTargetDuringLightmapBaking.cs), so it holds no API.
namespace PrefabMan { internal static class NamespaceMarker { } }
