// The start: sets the engine stand-in going, opens the boot scene and runs frames until the game quits or
// the frame count given with --frames is reached; every argument is left on the command line for the game.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public const float FrameStep = 1f / 90f;

    public static int Main(string[] args)
    {
        int frames = -1;
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--frames")
            {
                frames = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
            }
        }

        Engine.RegisterScene(BootScene.Name, BootScene.Build);
        SceneManager.LoadScene(BootScene.Name);
        int frame = 0;
        while (!Engine.QuitRequested && (frames < 0 || frame < frames))
        {
            Engine.RunFrame(FrameStep);
            frame++;
        }
        // A run cut short by the frame count quits as the player would, so the quit save happens.
        if (!Engine.QuitRequested)
        {
            Application.Quit();
        }
        Engine.RunFrame(FrameStep);
        Console.WriteLine("host: stopped after " + frame + " frames in scene '" + SceneManager.GetActiveScene().name + "'");
        return 0;
    }
}
