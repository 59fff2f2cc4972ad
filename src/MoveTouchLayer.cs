/*
 * A touch input layer that turns one tracked finger into player movement or enemy targeting. A
 * touch beginning on an enemy publishes a TARGET_ENEMY action and sets touchTarget. Otherwise the
 * player moves toward the touched world point. While the tracked finger drags, the player follows
 * it. For a touch that began on an enemy, following starts only after the hold time counted by
 * Update reaches touchAttackMoveDelay. Ending the touch rechecks the lift point and clears the
 * press flags and the shared IsTouchDown flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31.TouchKit;

public class MoveTouchLayer : ITouchLayer
{
	CameraController m_CameraController;
	TKTouch m_CurrentTouch;
	Plane m_Plane;
	Player m_Player;

    bool touchBegan;
    [SerializeField]
    float elapsed;

    /// <summary>
    /// True when the current press began on an enemy. It delays drag movement and stops a second
    /// targeting on release.
    /// </summary>
    bool touchTarget;

	public MoveTouchLayer(CameraController cameraController, Player player)
	{
		m_CameraController = cameraController;
		m_Plane = new Plane();
		m_Plane.SetNormalAndPosition(Vector3.up, Vector3.zero);
		m_Player = player;
	}

	public bool handlesCancelledTouchMove { get { return false; }}

	public bool OnTouchesBegan(List<TKTouch> touches)
	{
		if (touches.Count <= 0)
			return false;

		// 最初のタッチは、ドラッグのために場所を記録します
		TKTouch firstTouch = touches[0];
		// Only one finger is tracked. Extra touches while one is held are still reported as
		// handled but do nothing.
		if (m_CurrentTouch != null)
			return true;

		m_CurrentTouch = firstTouch;
		
		Enemy clickedEnemy = m_CameraController.GetClickedEnemy(firstTouch.position);
		if (clickedEnemy)
		{
			Game.gameStream.Publish(new PlayerAction{ type = PlayerAction.ActionType.TARGET_ENEMY, enemy = clickedEnemy });
            touchTarget = true;
            m_Player.ShowMoveMarker(false, true);

        } else
		{
            var targetPos = m_CameraController.ScreenToWorldPoint(firstTouch.position);
			m_Player.MoveTowards(targetPos);
            m_Player.ShowMoveMarker(true, true);
        }
        Game.instance.gameData.system.IsTouchDown = true;
        touchBegan = true;
        // Restarts the hold timer that Update advances while touchBegan is set.
        elapsed = 0;
		return true;
	}

	void HandleTouchMove(TKTouch touch)
	{
        if (null == m_CameraController)
            return;

        var targetPos = m_CameraController.ScreenToWorldPoint(touch.position);
		
		// A press that targeted an enemy only drags the player after being held long enough. For
		// example, with a 0.3 s delay, a drag at 0.2 s does not move the player.
		if (touchTarget && elapsed >= Game.instance.staticGameData.values.config.touchAttackMoveDelay)
		{
            m_Player.ShowMoveMarker(true, false);
            m_Player.MoveTowards(targetPos);
		}

        if (!touchTarget)
        {
            m_Player.ShowMoveMarker(true, false);
            m_Player.MoveTowards(targetPos);
        }
        
	}

	public bool OnTouchesMoved(List<TKTouch> touches)
	{
		if (touches.Count <= 0)
			return false;

		TKTouch firstTouch = touches[0];
		// Moves from any finger other than the one that began the press are ignored.
		if (m_CurrentTouch != null && firstTouch.fingerId == m_CurrentTouch.fingerId)
			HandleTouchMove(m_CurrentTouch);

		return true;
	}

	public void OnTouchesEnded(List<TKTouch> touches)
	{
		if (touches.Count <= 0)
			return;

		TKTouch firstTouch = touches[0];
		if (m_CurrentTouch != null && firstTouch.fingerId == m_CurrentTouch.fingerId)
		{
			m_CurrentTouch = null;
			
			//クリックされたオブジェクトを見つけてください
			Enemy clickedEnemy = m_CameraController.GetClickedEnemy(firstTouch.position);
			// A press that began on an enemy already published the target, so releasing on an
			// enemy republishes it only for a movement press.
			if (clickedEnemy)
			{
                if (!touchTarget)
                {
                    Game.gameStream.Publish(new PlayerAction { type = PlayerAction.ActionType.TARGET_ENEMY, enemy = clickedEnemy });
                    m_Player.ShowMoveMarker(false, true);
                }
			}else
			{
				//移動
				var targetPos = m_CameraController.ScreenToWorldPoint(firstTouch.position);

                // Same hold-time rule as dragging: a targeting press moves the player on release
                // only after touchAttackMoveDelay.
                if (touchTarget && elapsed >= Game.instance.staticGameData.values.config.touchAttackMoveDelay)
                {
                    m_Player.MoveTowards(targetPos);
                }

                if(!touchTarget)
                    m_Player.MoveTowards(targetPos);
			} 
		}

        touchTarget = false;
        touchBegan = false;
        Game.instance.gameData.system.IsTouchDown = false;
    }

    public void Update()
    {
        // elapsed counts seconds since the press began and stops once OnTouchesEnded clears
        // touchBegan.
        if(touchBegan)
            elapsed += Time.deltaTime;
    }

    public void LateUpdate()
    {
    }

    public void OnReset()
    {
        Game.instance.gameData.system.IsTouchDown = false;
    }
}
