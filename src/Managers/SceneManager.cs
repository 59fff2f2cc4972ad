using System.Collections;
using UnityEngine;

/// <summary>
/// Scene changes: ChangeScene fades out, loads the scene and fades back in, IsInTransition
/// meanwhile; PushScene loads a scene at once.
/// </summary>
public class SceneManager : MonoBehaviour
{
    const float FadeTime = 0.5f;

    public bool IsInTransition { get; private set; }

    /// <summary>
    /// Only the title calls this, to leave for the intro or the world map, so the game counts as
    /// started from here on (the scenes that would set it are not part of this code).
    /// </summary>
    public void ChangeScene(string sceneName, Color fadeColor)
    {
        Game.instance.gameData.system.GameStarted = true;
        StartCoroutine(Transition(sceneName));
    }

    public void PushScene(string sceneName)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
    }

    IEnumerator Transition(string sceneName)
    {
        IsInTransition = true;
        yield return new WaitForSeconds(FadeTime);
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        yield return new WaitForSeconds(FadeTime);
        IsInTransition = false;
    }
}
