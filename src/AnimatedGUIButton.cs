/*
 * Press feedback for a UI Button without hover tinting. Pointer down scales it to 90% of its
 * startup scale. Pointer up or exit restores that scale and a white tint.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using UniRx;
using DG.Tweening.Plugins.Options;

public class AnimatedGUIButton : MonoBehaviour {

	[SerializeField]
	string action;

	Button button;
	Vector3 cachedScale;

	protected virtual void Awake()
	{
		button = GetComponent<Button>();
	}

	protected virtual void Start()
	{
		// Cached before subscribing. AddTo ties each subscription to this component's lifetime.
		cachedScale = button.gameObject.transform.localScale;

		button.OnPointerExitAsObservable()
			.Subscribe(e => {
				button.gameObject.transform.localScale = cachedScale;
				button.image.color = Color.white;
			}).AddTo(this);
		
		button.OnPointerDownAsObservable()
			.Subscribe((e) => {
				button.gameObject.transform.localScale = cachedScale * 0.9f;
			}).AddTo(this);
		
		button.OnPointerUpAsObservable()
			.Subscribe((e) => {
				button.gameObject.transform.localScale = cachedScale;
				button.image.color = Color.white;
			}).AddTo(this);
	}
}
