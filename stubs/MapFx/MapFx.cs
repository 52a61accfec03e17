// Stand-in for the outside MapFx library: src only imports the namespace MapFx.Position (HandVR.cs), so it holds no API.
namespace MapFx.Position { internal static class NamespaceMarker { } }
