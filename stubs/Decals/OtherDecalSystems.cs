// Stand-ins for two more decal packages that src only imports by namespace (Kopiro.DecalSystem in the
// Vanilla and OilTank2 level scripts, DecalSystem in UziGun.cs), so they hold no API.
namespace Kopiro.DecalSystem { internal static class NamespaceMarker { } }
namespace DecalSystem { internal static class NamespaceMarker { } }
