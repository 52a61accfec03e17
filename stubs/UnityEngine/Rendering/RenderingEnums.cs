// Stand-in for the Unity engine's rendering enums (texture, camera, light, text and GUI event kinds) and UnityEngine.Rendering.
namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, RGBAHalf = 17 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderingPath { UsePlayerSettings = -1, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }
    public enum LightShadows { None, Hard }
    public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }
    public enum TextAlignment { Center = 1 }
    public enum FontStyle { Bold = 1 }
    public enum EventType { Repaint = 7 }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum CameraEvent { BeforeDepthTexture }

    // Stand-in for the engine's CommandBuffer: keeps its name; the commands do nothing.
    public class CommandBuffer : System.IDisposable
    {
        public string name { get; set; }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public void Dispose() { }
    }
}
