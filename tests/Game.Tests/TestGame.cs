using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does: a clean engine, a fresh save folder, the Game object, one frame.
/// </summary>
public static class TestGame
{
    public static Game Start()
    {
        Reset();
        var game = new GameObject("Game").AddComponent<Game>();
        Engine.Step(1f / 60f);
        return game;
    }

    public static void Reset()
    {
        Engine.Reset();
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game-tests-").FullName;
    }
}
