// Stand-in for Google Play Games: the sign-in service is not rebuilt; a local player signs in at once and achievement steps are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder { public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(); }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        readonly Dictionary<string, int> steps = new Dictionary<string, int>();
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        // One instance per engine run; an engine reset forgets it and its steps.
        public static PlayGamesPlatform Instance
        {
            get { if (instance == null) { instance = new PlayGamesPlatform(); Engine.OnReset += () => instance = null; } return instance; }
        }

        /// <summary>
        /// The configuration is ignored here, unlike the plugin, which applies it to the client it
        /// sets up.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => _ = Instance;
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        public ILocalUser localUser => user;

        public void SetStepsAtLeast(string achievementId, int steps, Action<bool> callback)
        {
            this.steps[achievementId] = Math.Max(steps, GetSteps(achievementId));
            callback?.Invoke(true);
        }

        public int GetSteps(string achievementId) => steps.TryGetValue(achievementId, out var n) ? n : 0;

        /// <summary>
        /// Prints the stored steps to the console, where the plugin shows the Play Games
        /// achievements screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
            Console.WriteLine("[achievements]" + (steps.Count == 0 ? " none" : ""));
            foreach (var kv in steps) Console.WriteLine("  " + kv.Key + ": " + kv.Value);
        }
    }
}
