/*
 * Runs the title scene from a script on stdin. It first picks the save folder: SAVE_DIR if set,
 * otherwise a new temporary folder. It then builds the scene and lets it settle for five frames.
 * After that it reads one command per line until input ends or a quit is requested. Each command
 * is followed by five frames of 1/60 second, so its effects land before the next line is read.
 * When the loop ends, two more seconds run and the active scene's name is printed if it has one.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the engine's player: builds the title scene, then passes one command a line from stdin
/// (tap NAME, back, wait SECONDS) and steps frames after each.
/// </summary>
public static class Program
{
    private const float FrameTime = 1f / 60f;

    public static void Main()
    {
        string dir = Environment.GetEnvironmentVariable("SAVE_DIR");
        if (string.IsNullOrEmpty(dir))
        {
            dir = Directory.CreateTempSubdirectory("game-").FullName;
        }
        Directory.CreateDirectory(dir);
        // SaveUtil builds every save path from this value, so it is set before the scene is built.
        Application.persistentDataPath = dir;
        Console.WriteLine("[host] save folder: " + dir);

        TitleScene.Build();
        Step(5);

        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without stepping any frames.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("[host] " + line);

            if (line.StartsWith("tap "))
            {
                string name = line.Substring(4).Trim();
                GameObject go;
                if (TitleScene.Objects.TryGetValue(name, out go)) Engine.Tap(go);
                else Console.WriteLine("[host] no object named " + name);
            }
            else if (line == "back")
            {
                Input.SetKeyDown(KeyCode.Escape);
            }
            else if (line.StartsWith("wait "))
            {
                // InvariantCulture makes "wait 1.5" mean one and a half seconds whatever the
                // machine's locale.
                Engine.Run(float.Parse(line.Substring(5), CultureInfo.InvariantCulture));
            }
            else
            {
                Console.WriteLine("[host] unknown command (tap NAME, back, wait SECONDS)");
            }
            Step(5);
        }

        Engine.Run(2f);
        string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (!string.IsNullOrEmpty(scene)) Console.WriteLine("[host] active scene: " + scene);
    }

    private static void Step(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Step(FrameTime);
    }
}
