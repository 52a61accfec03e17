// Stand-in for DarkTonic's Master Audio: src only imports the namespace DarkTonic.MasterAudio (Weapon.cs), so it holds no API.
namespace DarkTonic.MasterAudio { internal static class NamespaceMarker { } }
