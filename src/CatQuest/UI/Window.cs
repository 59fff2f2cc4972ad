using UnityEngine;

namespace CatQuest.UI
{
    /// <summary>
    /// A HUD window that the GuiSystem makes from a prefab, initializes and shows.
    /// </summary>
    public abstract class Window : MonoBehaviour
    {
        public abstract void Initialize(Game game);

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
