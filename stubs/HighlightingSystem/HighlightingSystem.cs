// Stand-in for the HighlightingSystem asset: src only imports the namespace (EvneTiaBody.cs), so it holds no API.
namespace HighlightingSystem { internal static class NamespaceMarker { } }
