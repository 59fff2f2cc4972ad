/*
 * Awake wires each button to publish a PlayerAction on the game stream, and SetData fills the
 * title and body text before the panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Yes/no dialog. Its buttons only publish UI_YES / UI_NO; whoever opened it listens for them.
/// </summary>
public class ConfirmationPanel : UIPanel
{
    public enum Buttons
    {
        YES_NO
    }

    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Button yesButton;
    [SerializeField] private Button noButton;

    /// <summary>
    /// Listeners are added once per instance here, so showing the panel again does not stack
    /// duplicate publishes.
    /// </summary>
    private void Awake()
    {
        yesButton.onClick.AddListener(() => Game.gameStream.Publish(new PlayerAction { type = PlayerAction.ActionType.UI_YES }));
        noButton.onClick.AddListener(() => Game.gameStream.Publish(new PlayerAction { type = PlayerAction.ActionType.UI_NO }));
    }

    public void SetData(string title, string text, Buttons buttons)
    {
        titleText.text = title;
        this.text.text = text;
    }
}
