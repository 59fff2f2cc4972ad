using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The cat on the world map: walks towards the touched point and shows a marker there.
/// </summary>
[RequireComponent(typeof(CircleCollider2D))]
[RequireComponent(typeof(Rigidbody2D))]
public class Player : MonoBehaviour
{
    [SerializeField]
    float speed = 3f;

    /// <summary>
    /// Placed at the move target; keep it outside the player's hierarchy.
    /// </summary>
    [SerializeField]
    GameObject moveMarker;

    Vector3 target;
    bool moving;

    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("PlayerMover");
    }

    public void MoveTowards(Vector3 target)
    {
        this.target = target;
        moving = true;

        if (moveMarker)
            moveMarker.transform.position = target;
    }

    public void ShowMoveMarker(bool show, bool animate)
    {
        if (!moveMarker)
            return;

        moveMarker.SetActive(show);

        if (show && animate)
        {
            var markerTransform = moveMarker.transform;
            markerTransform.DOKill();
            markerTransform.localScale = Vector3.zero;
            markerTransform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutExpo);
        }
    }

    void Update()
    {
        if (!moving || Game.instance.IsPaused)
            return;

        // Steps straight at the target in the x/y plane; z stays as it is.
        Vector3 position = transform.position;
        float dx = target.x - position.x;
        float dy = target.y - position.y;
        float distance = (float)Math.Sqrt(dx * dx + dy * dy);
        float step = speed * Time.deltaTime;

        if (distance <= step)
        {
            position.x = target.x;
            position.y = target.y;
            moving = false;
            ShowMoveMarker(false, false);
        }
        else
        {
            position.x += dx / distance * step;
            position.y += dy / distance * step;
        }

        transform.position = position;
        Game.instance.gameData.player.worldmap.position.Value = position;
    }
}
