/*
 * Captures a 3840x2160 PNG from a child camera on request. Start caches the camera in a static
 * field. TakeScreenshot renders into a temporary render texture, reads the pixels back, resizes
 * them, restores the camera's target, and then writes the file under
 * Application.dataPath/screenshots with a timestamped name.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;

public class VRScreenshotCapture : MonoBehaviour
{
    /// <summary>
    /// Because this field is static, the camera from the most recently started instance is used,
    /// and it stays null until some instance's Start runs.
    /// </summary>
    private static Camera camera;

    private void Start()
    {
        camera = GetComponentInChildren<Camera>();
    }

    public static void TakeScreenshot()
    {
        int width = 3840;
        int height = 2160;
        // With scale 1 the bilinear resize targets 3840 by 2160, which is the captured size.
        float scale = 1;

        RenderTexture rt = new RenderTexture(width, height, 24);
        camera.targetTexture = rt;
        Texture2D textureForScreenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
        RenderTexture.active = rt;

        camera.Render();

        textureForScreenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        TextureScale.Bilinear(
            textureForScreenshot,
            (int)(width * scale),
            (int)(height * scale))
        ;

        camera.targetTexture = null;
        RenderTexture.active = null;
        rt.Release();
        Destroy(rt);
        
        var pngData = textureForScreenshot.EncodeToPNG();
        Destroy(textureForScreenshot);

        String screenshotName = ScreenShotName();
        Directory.CreateDirectory(Path.GetDirectoryName(screenshotName));
        File.WriteAllBytes(screenshotName, pngData);
    }

    public static string ScreenShotName()
    {
        return string.Format("{0}/screenshots/VR_screenshot_{1}.png",
                             Application.dataPath,
                             DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }
}
