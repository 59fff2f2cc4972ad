/*
 * Passes the end of the title animation on to Title.StartGame, which starts the game at most once.
 */
using UnityEngine;

public class TitleAnimation : MonoBehaviour
{
    [SerializeField] private Title script;

    public void OnTitleAnimationEnd()
    {
        script.StartGame();
    }

}
