/*
 * Builds and wires the game's UI. Initialize stores the game and calls Load, which swaps the
 * current window for a new world map HUD instance, copies the prefab's layout onto it, and
 * initializes and shows it. Load then adds an inventory window, a panel system and a skill UI
 * under the two canvases, and subscribes to the game stream: inventory open and close actions show
 * and hide the inventory, and the Android back action closes the minimap or inventory or opens the
 * pause menu. InstantiateElement and WorldToCanvasPoint map positions from world or screen space
 * onto the first canvas.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Rewired;
using CatQuest.UI;
using UniRx;

public class GuiSystem : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;

    [SerializeField]
    private Canvas m_Canvas2;

    /// <summary>
    /// Set in Initialize; WorldToCanvasPoint reads its world camera, so it needs Initialize first.
    /// </summary>
    private Game m_Game;
    private CatQuest.UI.Window m_CurrentWindow;
    private PanelSystem m_PanelSystem;
    public PanelSystem panelSystem { get { return m_PanelSystem; } }

    [SerializeField]
    private GameObject m_PanelSystemPrefab;

    [SerializeField]
    private GameObject m_InventoryWindowPrefab;

    [SerializeField]
    private GameObject m_WorldMapHudPrefab;

    [SerializeField]
    private GameObject m_SkillUIPrefab;
    #region Public Methods

    public void Initialize(Game game)
    {
        m_Game = game;
        Load(m_Game.state);
    }

    public void Load(Game.State state)
    {
        if(m_CurrentWindow)
        {
            Destroy(m_CurrentWindow.gameObject);
            m_CurrentWindow = null;
        }

        // If the prefab has no Window component, Load returns here before the inventory, panel
        // system and skill UI are created.
        m_CurrentWindow = Instantiate<GameObject>(m_WorldMapHudPrefab).GetComponent<CatQuest.UI.Window>();
        if(null == m_CurrentWindow)
        {
            Debug.LogWarning("Missing UI root.");
            return;
        }

        var prefabRect = m_WorldMapHudPrefab.transform as RectTransform;
        var windowRect = m_CurrentWindow.transform as RectTransform;
        // SetParent keeps the world position by default, so the prefab's size, position and scale
        // are copied back afterwards.
        windowRect.SetParent(m_Canvas.transform);
        windowRect.sizeDelta = prefabRect.sizeDelta;
        windowRect.localPosition = prefabRect.localPosition;
        windowRect.anchoredPosition = prefabRect.anchoredPosition;
        windowRect.localScale = prefabRect.localScale;
        
        m_CurrentWindow.Initialize(m_Game);
        m_CurrentWindow.Show();

        var inventoryWindowObj = Instantiate(m_InventoryWindowPrefab);
        var inventoryWindow = inventoryWindowObj.GetComponent<InventoryWindow>();
        var inventoryWindowRect = inventoryWindow.transform as RectTransform;
        // Passing false keeps the prefab's local layout under the canvas.
        inventoryWindowRect.SetParent(m_Canvas.transform, false);

        inventoryWindow.Initialize(Game.instance.gameData.player.inventory);

        // The back-button handler reads this instance's StackCount.
        m_PanelSystem = Instantiate(m_PanelSystemPrefab).GetComponent<PanelSystem>();
        var uiRect = m_PanelSystem.transform as RectTransform;
        uiRect.SetParent(m_Canvas.transform, false);

        // The skill UI goes on the second canvas, and no reference to it is kept.
        Instantiate(m_SkillUIPrefab, m_Canvas2.transform, false);

        {
            var stream = Game.gameStream;
            var inventoryActionStream = stream.EventsOfType<PlayerAction>();
            // The inventory starts hidden and is shown only when an OPEN_INVENTORY action arrives.
            inventoryWindowObj.SetActive(false);
            inventoryActionStream.Where(a => a.type == PlayerAction.ActionType.OPEN_INVENTORY).Subscribe(e => {
                inventoryWindow.Show();
            });
            inventoryActionStream.Where(a => a.type == PlayerAction.ActionType.CLOSE_INVENTORY).Subscribe(e => {
                inventoryWindow.Hide();
            });
            // Back presses are ignored during a scene transition. The first branch closes the
            // minimap, or else the inventory, by toggling it. The second toggles pause if the
            // system menu is open, or opens it when no minimap or inventory is open or animating
            // and the panel stack is empty.
            stream.EventsOfType<AndroidAction>().Where(e => e.type == AndroidAction.ActionType.BACK && !Game.instance.sceneManager.IsInTransition).Subscribe(e => {
                // minimap or inventory opened
                if (Game.instance.gameData.system.IsMinimapOpened)
                {
                    stream.Publish(new PlayerAction(){type = PlayerAction.ActionType.TOGGLE_MINIMAP});
                }
                else if (Game.instance.gameData.system.IsInventoryOpened)
                {
                    stream.Publish(new InventoryAction(){type = InventoryAction.ActionType.TOGGLE});
                }

                // system menu open or the stack is empty
                if (Game.instance.gameData.system.IsSystemMenuOpened)
                {
                    stream.Publish(new PlayerAction(){type = PlayerAction.ActionType.UI_SYSTEM_PAUSE});
                }
                else if (!Game.instance.gameData.system.IsMinimapOpened && !Game.instance.gameData.system.IsMinimapOpening && !Game.instance.gameData.system.IsMinimapClosing && !Game.instance.gameData.system.IsInventoryOpened && !Game.instance.gameData.system.IsInventoryOpening && !Game.instance.gameData.system.IsInventoryClosing && m_PanelSystem.StackCount == 0)
                {
                    stream.Publish(new PlayerAction(){type = PlayerAction.ActionType.UI_SYSTEM_PAUSE});
                }
            });
        }
    }

    /// <summary>
    /// The screen point becomes a world point through the canvas camera. The element is parented to
    /// the canvas, given the prefab's local scale back and then placed at that point.
    /// </summary>
    public T InstantiateElement<T>(T prefab, Vector3 screenPosition) where T : Component, ICanvasElement
    {
        var enemyPosition = m_Canvas.worldCamera.ScreenToWorldPoint(screenPosition);

        var itemTextObject = Instantiate<T>(prefab);
        itemTextObject.transform.SetParent(m_Canvas.transform);
        itemTextObject.transform.localScale = prefab.transform.localScale;
        itemTextObject.transform.position = enemyPosition;

        return itemTextObject;
    }

    /// <summary>
    /// Same two-camera path as InstantiateElement, from world to screen through the game camera and
    /// from screen to canvas through the canvas camera.
    /// </summary>
    public Vector3 WorldToCanvasPoint(Vector3 worldPoint)
    {
        var screenPosition = m_Game.worldCamera.WorldToScreenPoint(worldPoint);
        var canvasPosition = m_Canvas.worldCamera.ScreenToWorldPoint(screenPosition);

        return canvasPosition;
    }
    #endregion
}
