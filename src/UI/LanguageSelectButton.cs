using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button carrying a language code and its country flag.
/// </summary>
public class LanguageSelectButton : MonoBehaviour
{
    public event Action<LanguageSelectButton> OnButtonPress;

    public string languageCode;

    private Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
        GetComponent<Button>().onClick.AddListener(() => {
            if (OnButtonPress != null) OnButtonPress(this);
        });
    }

    public void SetCountrySprite(Sprite sprite)
    {
        image.sprite = sprite;
    }
}
