/*
 * Window subclass with a leave button; when the object is destroyed, every listener registered on
 * that button's click event is removed.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace CatQuest.UI
{
    public class DungeonWindow : Window
    {
        [SerializeField]
        private Button m_LeaveButton;

        #region MonoBehaviour Methods

        private void OnDestroy()
        {
            m_LeaveButton.onClick.RemoveAllListeners();
        }
        #endregion

        #region Public Methods

        public override void Initialize(Game game)
        {

        }
        #endregion

    }
}
