/*
 * Builds a soft-lit screenshot by rendering the camera once per iteration, each time after turning
 * the light named Directional light rt by 10 degrees about its forward axis. The results are
 * merged into a running average, and the result is written as a PNG to a Screenshots folder under
 * the working directory. Each pass can also be saved on its own.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using System.IO;
using Debug = UnityEngine.Debug;

public class TakeScreenshotCamera : MonoBehaviour
{
    public void take(int width, int height, int itterations, bool saveComponents)
    {
        Camera camera = gameObject.GetComponent<Camera>();
        Texture2D grand = new Texture2D(width, height);
        // Fills the accumulator with black; with zero iterations this black image is what gets
        // saved.
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                Color col = grand.GetPixel(i, j);
                grand.SetPixel(i, j, Color.black);
            }
        }
        grand.Apply();

        // Find returns null if no object has this name, and the loop below then cannot rotate the
        // light.
        GameObject g = GameObject.Find("Directional light rt");

        Quaternion bip = g.transform.rotation;
        

        if (!Directory.Exists("Screenshots"))
            Directory.CreateDirectory("Screenshots");

        for (int it = 0; it < itterations; it++)
        {
            g.transform.RotateAround(g.transform.position, g.transform.forward, 10);

            RenderTexture rt = new RenderTexture(width, height, 24);
            // ReadPixels copies from the active render texture, so the texture must be made active
            // before rendering and reading.
            RenderTexture.active = rt;
            camera.targetTexture = rt;
            camera.Render();

            Texture2D texture = new Texture2D(width, height);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color col = grand.GetPixel(i, j);
                    Color col2 = texture.GetPixel(i, j);
                    // Weighting the new render by 1/(it+1) keeps the image an equal-weight mean.
                    // For example, the first pass takes the render fully, the second takes half of
                    // each, and the third takes one third of the new render and two thirds of the
                    // previous mean.
                    float cof = 1f / (it + 1);

                    col2 = col2 * cof + col * (1 - cof);

                    grand.SetPixel(i, j, col2);
                }
            }
            grand.Apply();

            // Clears the target so the camera renders to the screen again before the temporary
            // texture is destroyed.
            RenderTexture.active = null;
            camera.targetTexture = null;
            DestroyImmediate( rt );

            if(saveComponents)
            {
                var bytesComp = texture.EncodeToPNG();

                string path = Path.GetFullPath(".") + "/Screenshots/";
                // Slashes and colons from the date text are replaced because they are not allowed
                // in file names.
                string name = "ScreenShot-" + DateTime.Now.ToString().Replace("/", "-").Replace(":", "-") + "_" + it + ".png";

                File.WriteAllBytes(path + name, bytesComp);
            }
            DestroyImmediate( texture );
        }
        var bytes = grand.EncodeToPNG();

        string path_ = Path.GetFullPath(".") + "/Screenshots/";
        string name_ = "ScreenShot " + DateTime.Now.ToString().Replace("/", "-").Replace(":", "-") + "_FINAL.png";

        File.WriteAllBytes(path_ + name_, bytes);
        DestroyImmediate( grand );

        Debug.Log( "Saved "+name_ );
        Debug.Log( "Width: " + width + ", Height: " + height );
    }
}
