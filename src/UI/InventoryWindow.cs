using UnityEngine;
using UniRx;

/// <summary>
/// The player's inventory. Open while active; InventoryAction TOGGLE opens or closes it.
/// </summary>
public class InventoryWindow : MonoBehaviour
{
    private Inventory inventory;

    public void Initialize(Inventory inventory)
    {
        this.inventory = inventory;
        Game.gameStream.EventsOfType<InventoryAction>()
            .Where(a => a.type == InventoryAction.ActionType.TOGGLE)
            .Subscribe(a => {
                if (gameObject.activeSelf) Hide();
                else Show();
            })
            .AddTo(this);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Game.instance.gameData.system.IsInventoryOpened = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        var system = Game.instance.gameData.system;
        system.IsInventoryOpened = false;
        // Closing until the frame's end, so the back press that closed it does not also pause.
        system.IsInventoryClosing = true;
        Observable.EveryUpdate().Take(1).Subscribe(_ => system.IsInventoryClosing = false);
    }
}
