using UnityEngine;

/// <summary>
/// Published on the game stream when the player enters or leaves a GameTrigger that does not
/// override OnEnter/OnExit; subscribers check the trigger's type (TownTrigger, CaveTrigger, ...).
/// </summary>
public class GameTriggerEvent
{
    public enum EventType { ENTER, EXIT }

    public EventType type;
    public GameTrigger trigger;
}

/// <summary>
/// A trigger zone that reacts to the player's mover collider only.
/// </summary>
public class GameTrigger : MonoBehaviour
{
    public string triggerId;

    protected virtual void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("GameTrigger");
        GetComponent<Collider2D>().isTrigger = true;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (IsPlayerMover(other))
            OnEnter();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (IsPlayerMover(other))
            OnExit();
    }

    // Looked up on each call because subclasses such as TreeShakeTrigger skip base.Awake.
    static bool IsPlayerMover(Collider2D other)
    {
        int layer = other.gameObject.layer;
        return layer == LayerMask.NameToLayer("PlayerMover") || layer == LayerMask.NameToLayer("PlayerMoverFlying");
    }

    public virtual void OnEnter()
    {
        Game.gameStream.Publish(new GameTriggerEvent { type = GameTriggerEvent.EventType.ENTER, trigger = this });
    }

    public virtual void OnExit()
    {
        Game.gameStream.Publish(new GameTriggerEvent { type = GameTriggerEvent.EventType.EXIT, trigger = this });
    }
}
