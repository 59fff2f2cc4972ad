/*
 * Connects the player's progress to Google Play Games achievements. Awake activates the Play Games
 * platform before any call to Social, so Social.localUser talks to Play Games, and then starts a
 * sign-in. Start subscribes to reactive player-data streams. Each new count is clamped, turned
 * into a percentage of its maximum and passed to ReportProgress, which sends it only while the
 * user is signed in. Authenticate queues its callbacks until OnAuthenticate delivers the sign-in
 * result to them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UniRx;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GBSocialManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake with no check, so the last GBSocialManager to wake is the one reachable here.
	/// </summary>
	public static GBSocialManager instance = null;
    private ILocalUser cachedLocalUser;
    private IAchievement[] cachedAchievements;

    /// <summary>
    /// Callbacks from Authenticate that wait for a sign-in result; OnAuthenticate swaps in a new
    /// list and runs the old one.
    /// </summary>
    List<Action<bool>> authCallbacks = new List<Action<bool>>();

    void Awake()
    {
        instance = this;
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate(OnAuthenticate);
    }

    void Start()
    {
        SetupAchievementEvents();
    }

    /// <summary>
    /// Calls back true at once when already signed in. Otherwise it queues the callback and starts
    /// a new sign-in, so each call while signed out makes its own Authenticate request, and the
    /// queue is drained by whichever result arrives first.
    /// </summary>
    public void Authenticate(Action<bool> callback)
    {
        Debug.Log("attempt to authenticate");
        if(Social.localUser.authenticated)
        {
            Debug.Log("authenticated");
            if(callback != null)
            {
                callback(true);
            }
            return; 
        }

        Debug.Log("pending auth, add callback");
        if(callback != null)
        {
            authCallbacks.Add(callback);
        }
        Social.localUser.Authenticate(OnAuthenticate);
    }

    public void ShowAchievementsUI()
    {
        // When signed out, the UI opens only after a successful sign-in; a failed sign-in shows
        // nothing and reports nothing to the caller.
        if(!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool success) => {
                if(success)
                {
                    Social.ShowAchievementsUI();
                }
                return;
            });
            return;
        }

        Social.ShowAchievementsUI();
    }

	// Achievements
	readonly string[] achIds = new string[] {
		"ACHIEVEMENT_ID_LEVEL99",
		"ACHIEVEMENT_ID_CLEAR_ALL_DUNGEONS",
		"ACHIEVEMENT_ID_COMPLETE_ALL_MQ",
		"ACHIEVEMENT_ID_COMPLETE_ALL_SQ",
		"ACHIEVEMENT_ID_OBTAINED_ALL_SKILLS",
		"ACHIEVEMENT_ID_OBTAINED_ALL_EQUIPMENTS"
	};

    /// <summary>
    /// Indexed like achIds by casting AchievementId to int, so the two arrays must keep the same
    /// order and length; for example, Level99 has a maximum of 99.
    /// </summary>
    readonly int[] achMax = {
        99,
		52, 
		12, 
		62,
        7, 
        66
    };

    /// <summary>
    /// progress arrives as a percentage from SetupAchievementEvents and is truncated to an int for
    /// SetStepsAtLeast, so 50.5 becomes 50. While signed out the report is dropped and only logged.
    /// </summary>
    public void ReportProgress(AchievementId id, double progress)
    {
		if (Social.localUser.authenticated) 
		{
			string achId = achIds[(int)id];
			PlayGamesPlatform.Instance.SetStepsAtLeast(achId, (int)progress, (bool result) => {
                // Runs whatever the result flag is, and stores the untruncated percentage in every
                // cached entry whose id matches.
                if(cachedAchievements != null)
                {
                    for(var i = 0; i < cachedAchievements.Length; i++)
                    {
                        if(cachedAchievements[i].id == achId)
                        {
                            cachedAchievements[i].percentCompleted = progress;
                        }
                    }
                }

			});
            return;
        }
        Debug.Log("user not authenticated");
    }

    public void ReportUIntProgress(AchievementId id, uint progress, uint max)
    {
    }

    public void ResetAchievements()
    {
        
    }

    void OnAuthenticate(bool success)
    {
        // Each queued caller hears one result; the queue is emptied before they run.
        var callbacks = authCallbacks;
        // A fresh list is assigned before the loop, so a callback that calls Authenticate again
        // adds to the new queue and waits for the next result. It does not change the list being
        // iterated.
        authCallbacks = new List<Action<bool>>();
        for(var i = 0; i < callbacks.Count; i++)
        {
            callbacks[i](success);
        }
    }

    void OnAchievementsLoaded(IAchievement[] achievements)
    {
        cachedAchievements = achievements;
    }

    void SetupAchievementEvents()
    {
        // Relies on Game.instance and its game data existing by the time Start runs. After
        // Mathf.Clamp the v <= max test always passes. Level 50 gives 50 / 99 * 100 ≈ 50.5.
        Game.instance.gameData.player.progression.level.Subscribe((int v) => 
        {
            int max = achMax[(int)AchievementId.Level99];
            v = Mathf.Clamp(v, 0, max);
            if(v <= max)
            {
                ReportProgress(AchievementId.Level99, (((double)v) / ((double)max)) * 100);
            }
        });

        Game.instance.gameData.player.meta.cavesCompleted.ObserveCountChanged().Subscribe((int v) => 
        {
            int max = achMax[(int)AchievementId.ClearAllDungeons];
            v = Mathf.Clamp(v, 0, max);
            if(v <= max)
            {
                ReportProgress(AchievementId.ClearAllDungeons, (((double)v) / ((double)max)) * 100);
            }
        });

        // The count in e is not used. Any change to the completed quests recounts main and side
        // quests through questManager, so 6 of 12 main quests reports 50.
        Game.instance.gameData.player.meta.questsCompleted.ObserveCountChanged().Subscribe((int e) => 
        {
            int max = achMax[(int)AchievementId.CompleteAllMQ];
            int v = Game.instance.questManager.GetMainQuestsCompletedCount();
            v = Mathf.Clamp(v, 0, max);
            if(v <= max)
            {
                ReportProgress(AchievementId.CompleteAllMQ, (((double)v) / ((double)max)) * 100);
            }

            max = achMax[(int)AchievementId.CompleteAllSQ];
            v = Game.instance.questManager.GetSideQuestsCompletedCount();
            v = Mathf.Clamp(v, 0, max);
            if(v <= max)
            {
                ReportProgress(AchievementId.CompleteAllSQ, (((double)v) / ((double)max)) * 100);
            }
        });

        Game.instance.gameData.player.skills.obtained.ObserveCountChanged().Subscribe((int v) => 
        {
            int max = achMax[(int)AchievementId.ObtainedAllSkills];
            v = Mathf.Clamp(v, 0, max);
            if(v <= max)
            {
                ReportProgress(AchievementId.ObtainedAllSkills, (((double)v) / ((double)max)) * 100);
            }
        });

        Game.instance.gameData.player.equipment.obtained.ObserveCountChanged().Subscribe((int v) => 
        {
            int max = achMax[(int)AchievementId.ObtainedAllEquipments];
            v = Mathf.Clamp(v, 0, max);
            if(v <= max)
            {
                ReportProgress(AchievementId.ObtainedAllEquipments, (((double)v) / ((double)max)) * 100);
            }
        });
    }
}
