// The events published on Game.gameStream.

public class PlayerAction
{
    /// <summary>
    /// Subscribers pick these events by class through GameStream.EventsOfType and then branch on
    /// the type field.
    /// </summary>
    public enum ActionType { TARGET_ENEMY, OPEN_INVENTORY, CLOSE_INVENTORY, TOGGLE_MINIMAP, UI_SYSTEM_PAUSE, UI_YES, UI_NO }
    public ActionType type;
    /// <summary>
    /// The enemy rides along with the action; nothing here ties it to a particular ActionType.
    /// </summary>
    public Enemy enemy;
}

public class QuestEvent
{
    public enum EventType { QUESTLINE_COMPLETE, QUEST_COMPLETE, OBJECTIVE_TRIGGER_ENTER, OBJECTIVE_TRIGGER_EXIT }
    public EventType type;
    public string triggerId;
}

public class AndroidAction
{
    /// <summary>
    /// BACK is the only value, so the type field cannot distinguish anything yet.
    /// </summary>
    public enum ActionType { BACK }
    public ActionType type;
}

public class InventoryAction
{
    public enum ActionType { TOGGLE }
    public ActionType type;
}

public class PlayerEvent
{
    public enum EventType { SLEPT }
    public EventType type;
}

public class SaveEvent
{
    public enum EventType
    {
        QUEST_STARTED, QUEST_ABANDONED, CAVE_COMPLETED, CHEST_COLLECTED, MONUMENT_VISITED,
        LEVELED_UP, GOLD_CHANGED, EXP_CHANGED, FORCE, QUEST_ITEM_REWARDED
    }
    public EventType type;
}

public class SkillEvent
{
    public enum EventType { OBTAINED, UPGRADED, EQUIPPED, UNEQUIPPED }
    public EventType type;
}

public class EquipmentEvent
{
    /// <summary>
    /// Unlike the other event enums, these values are in PascalCase rather than upper case.
    /// </summary>
    public enum EventType { Obtained, Upgraded, Equipped, Unequipped }
    public EventType type;
}

public class EnemySpawnerEvent
{
    public enum EventType { SPAWN, CLEARED }
    public EventType type;
    /// <summary>
    /// The spawner that raised the event, so a subscriber can tell spawners apart.
    /// </summary>
    public EnemySpawner spawner;
}
