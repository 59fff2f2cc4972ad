/*
 * Starts the ambience sound named by soundId when a collider on the walking or flying player-mover
 * layer enters this trigger. It stops ambience when such a collider leaves.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class AmbienceTrigger : MonoBehaviour
{
	[SerializeField]
	string soundId;

	Collider2D trigger;

	int playerMoverLayer;
	int playerMoverFlyingLayer;

	void Awake() 
	{
		gameObject.layer = LayerMask.NameToLayer("GameTrigger");

		trigger = GetComponent<Collider2D>();
		trigger.isTrigger = true;

		playerMoverLayer = LayerMask.NameToLayer("PlayerMover");
		playerMoverFlyingLayer = LayerMask.NameToLayer("PlayerMoverFlying");
	}

	void OnTriggerEnter2D(Collider2D other) 
	{
		// Colliders on any other layer are ignored. The layer ids are looked up once in Awake, so
		// no string lookup happens per collision.
		if (other.gameObject.layer == playerMoverLayer || other.gameObject.layer == playerMoverFlyingLayer) {
			Game.instance.audioManager.PlayAmbience(soundId);
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (other.gameObject.layer == playerMoverLayer || other.gameObject.layer == playerMoverFlyingLayer)
		{
			Game.instance.audioManager.StopAmbience();
		}
	}
}
