/*
 * Raises OnButtonPress when a pointer goes down and then up on this object's Button; the icon is
 * drawn at full alpha while enabled and at 0.32 while disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using CatQuest.UI;
using UniRx;
using UniRx.Triggers;

public class IconButton : MonoBehaviour
{
    public event System.Action OnButtonPress;

    [SerializeField]
    public Image icon;
    [SerializeField]
    public Image disableIcon;

    protected Button button;

    #region MonoBehaviour Methods

    protected virtual void Awake()
    {
        button = GetComponent<Button>();
        // Each press listens for only the next pointer-up, so one press raises the event at most
        // once; Awake needs a Button on the same object.
        button.OnPointerDownAsObservable().SubscribeWithState(button, (e, btn) => {
            btn.OnPointerUpAsObservable().Take(1).Subscribe(_ => {
                if (OnButtonPress != null) OnButtonPress();
            });
        });
    }

    public void SetIcon(Sprite s)
    {
        icon.sprite = s;
    }

    protected virtual void OnEnable() {
        if (icon != null) icon.SetAlpha(1f);
    }

    protected virtual void OnDisable() {
        if (icon != null) icon.SetAlpha(0.32f);
    }
    #endregion
}
