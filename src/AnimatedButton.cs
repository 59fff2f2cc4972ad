/*
 * Gives a UI Button pointer feedback. Hover tints it with the configured highlight colour, and
 * press shrinks it to 90% of its scale. Exit or release restores the scale and sets a black tint.
 * Every colour change keeps the image's current alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using UniRx;
using DG.Tweening.Plugins.Options;

public class AnimatedButton : MonoBehaviour {

	[SerializeField]
	string action;

	Button button;
	Vector3 cachedScale;
	float cachedAlpha;

	protected virtual void Awake()
	{
		button = GetComponent<Button>();

		// Replaces the button image's material with a sprite material taken from static game data.
		button.image.material = Game.instance.staticGameData.values.materials.enemyBodySpriteMaterial;
	}

	protected virtual void Start()
	{
		// Read in Start, after Awake has found the Button, so each handler restores the startup
		// scale rather than a pressed one.
		cachedScale = button.gameObject.transform.localScale;
		
		button.OnPointerEnterAsObservable()
			.Subscribe(e => {
				button.gameObject.transform.localScale = cachedScale;
				Color c = Game.instance.staticGameData.values.tints.buttonHighlightTint;
				c.a = button.image.GetAlpha();
				button.image.color = c;
			}).AddTo(this);
		
		button.OnPointerExitAsObservable()
			.Subscribe(e => {
				button.gameObject.transform.localScale = cachedScale;

				Color c = Color.black;
				c.a = button.image.GetAlpha();
				button.image.color = c;
			}).AddTo(this);
		
		button.OnPointerDownAsObservable()
			.Subscribe((e) => {
				button.gameObject.transform.localScale = cachedScale * 0.9f;
			}).AddTo(this);
		
		button.OnPointerUpAsObservable()
			.Subscribe((e) => {
				button.gameObject.transform.localScale = cachedScale;

				Color c = Color.black;
				c.a = button.image.GetAlpha();
				button.image.color = c;
			}).AddTo(this);
	}
}
