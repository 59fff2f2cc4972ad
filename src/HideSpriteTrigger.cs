/*
 * Fades all child sprites out while anything is inside the circle trigger. It fades them back in
 * when the last occupant leaves.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(CircleCollider2D))]
public class HideSpriteTrigger : MonoBehaviour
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
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Post-increment: only the entrant that takes the count from 0 to 1 starts the fade. For
        // example, a second entrant sees 1 and returns.
        if (occupants++ > 0)
            return;

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].DOFade(0, 0.5f);
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        // Pre-decrement: the fade back in runs only once the count drops to 0 or below.
        if (--occupants > 0)
            return;

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].DOFade(1, 0.5f);
        }
    }
}
