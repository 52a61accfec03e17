// Stand-in for the Unity editor's asset API (AssetDatabase, EditorUtility): assets are kept in memory by path.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void CreateAsset(Object asset, string path) => assets[path] = asset;
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object => assets.TryGetValue(assetPath, out var a) ? a as T : null;
        public static void SaveAssets() { }
        public static void Refresh() { }
    }

    public static class EditorUtility
    {
        public static void SetDirty(Object target) { }
    }
}
