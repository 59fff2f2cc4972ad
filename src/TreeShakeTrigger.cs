using UnityEngine;
using DG.Tweening;

/// <summary>
/// A trigger should normally only be used in conjunction with a custom subscriber instance. This
/// script is a bit different and accomplishes _most_ of its behavior within itself.
/// </summary>
[RequireComponent(typeof(EdgeCollider2D))]
public class TreeShakeTrigger : GameTrigger 
{
	/// <summary>
	/// Squashes the tree briefly and plays a rustle when something enters.
	/// </summary>
	EdgeCollider2D edgeCollider;
	Transform rendererTransform;
	Vector3 cachedScale;
	string sfx_rustle;
	bool entered;

	/// <summary>
	/// base.Awake is not called, so this class sets up its own layer and collider.
	/// </summary>
	protected override void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("GameTrigger");

		edgeCollider = GetComponent<EdgeCollider2D>();
		edgeCollider.isTrigger = true;

		rendererTransform = transform;
		cachedScale = rendererTransform.localScale;
		sfx_rustle = "sfx_rustle";
	}

	public override void OnEnter() 
	{
		// Stops repeat shakes until OnExit; an edge collider can report entering many times.
		if (entered)
			return;
		entered = true;

		// Stops a running shake; its OnKill restores the rest scale before the new shake begins.
		rendererTransform.DOKill();

		// Each lean is 5 percent: scale 1 becomes 1.05 by 0.95, then 0.95 by 1.05, over 0.3
		// seconds in all.
		Vector3 leaningRightScale = new Vector3(
			cachedScale.x * 1.05f, 
			cachedScale.y * 0.95f, 
			cachedScale.z
		);

		Vector3 leaningLeftScale = new Vector3(
			cachedScale.x * 0.95f, 
			cachedScale.y * 1.05f, 
			cachedScale.z
		);

		Sequence sequence = DOTween.Sequence()
			.Append(rendererTransform.DOScale(leaningRightScale, 0.1f))
			.Append(rendererTransform.DOScale(leaningLeftScale, 0.1f))
			.Append(rendererTransform.DOScale(cachedScale, 0.1f))
			.SetTarget(rendererTransform)
			.OnKill(() => rendererTransform.localScale = cachedScale);

		Game.instance.audioManager.PlayEffect(sfx_rustle);
	}

	public override void OnExit() 
	{
		entered = false;
	}
}
