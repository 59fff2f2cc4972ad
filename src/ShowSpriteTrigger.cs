/*
 * The inverse of HideSpriteTrigger. Child sprites start invisible, fade in while anything is
 * inside the circle trigger, and fade out when the last occupant leaves.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(CircleCollider2D))]
public class ShowSpriteTrigger : MonoBehaviour
{
    SpriteRenderer[] renderers;
    CircleCollider2D collider;
    int occupants;

    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("GameTrigger");

        renderers = GetComponentsInChildren<SpriteRenderer>();

        collider = GetComponent<CircleCollider2D>();
        collider.isTrigger = true;

        for (int i = 0; i < renderers.Length; i++)
        {
            // Hidden at once in Awake so the sprites are never seen before the first entry.
            renderers[i].SetAlpha(0);
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Only the entrant that takes the count from 0 to 1 starts the fade. Later overlapping
        // entrants just raise the count.
        if (occupants++ > 0)
            return;

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].DOFade(1, 0.5f);
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        // The fade out waits until the count falls to 0 or below.
        if (--occupants > 0)
            return;

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].DOFade(0, 0.5f);
        }
    }
}
