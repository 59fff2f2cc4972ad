using UnityEngine;

/// <summary>
/// A panel that is open while its GameObject is active.
/// </summary>
public class UIPanel : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
