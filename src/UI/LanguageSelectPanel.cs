using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the language buttons; a press reports that button's code. The close button hides it.
/// </summary>
public class LanguageSelectPanel : UIPanel
{
    public event Action<string> OnLanguageSelected;

    [SerializeField] private LanguageSelectButton[] languageButtons;
    [SerializeField] private Button closeButton;

    private void Awake()
    {
        foreach (var b in languageButtons)
        {
            b.OnButtonPress += btn => {
                if (OnLanguageSelected != null) OnLanguageSelected(btn.languageCode);
            };
        }
        closeButton.onClick.AddListener(Hide);
    }

    public void ShowCloseButton(bool show)
    {
        closeButton.gameObject.SetActive(show);
    }
}
