using UnityEngine;

/// <summary>
/// The start: holds the game data and the managers, and makes them in Awake in the order their
/// users need (data first, then the plain managers, then the components on this GameObject).
/// </summary>
public class Game : MonoBehaviour
{
    public enum State { Title, WorldMap }

    public static Game instance;
    public static GameStream gameStream;

    public GameData gameData;
    public StaticGameData staticGameData;
    public SaveManager saveManager;
    public SceneManager sceneManager;
    public AudioManager audioManager;
    public QuestManager questManager;
    public SkillManager skillManager;
    public EquipmentManager equipmentManager;
    public GuiSystem guiSystem;
    public InputHandler input;
    public Camera worldCamera;
    public State state;

    public bool IsPaused { get; set; }

    void Awake()
    {
        instance = this;
        gameStream = new GameStream();

        staticGameData = new StaticGameData();
        gameData = new GameData();
        var stats = staticGameData.values.playerStats;
        gameData.player.combat.hp.Value = stats.baseHealth;
        gameData.player.combat.maxMana.Value = stats.baseMana;

        questManager = new QuestManager(gameData);
        skillManager = new SkillManager(gameData);
        equipmentManager = new EquipmentManager(gameData);
        new LocalizationManager();
        new EnemyManager();

        // A component already placed on this object by the scene is used as it is.
        saveManager = Get<SaveManager>();
        sceneManager = Get<SceneManager>();
        audioManager = Get<AudioManager>();
        input = Get<InputHandler>();
        Get<GBSocialManager>();
    }

    void Start()
    {
        saveManager.Initialize();
        // The game data begins as a new game, whichever way the title starts it.
        saveManager.Reset();
        if (guiSystem)
        {
            guiSystem.Initialize(this);
        }
    }

    public void DisableCursor()
    {
        Cursor.visible = false;
    }

    public bool IsUnlocked(Unlockables unlockable)
    {
        return (gameData.player.meta.unlocks.Value & unlockable) == unlockable;
    }

    T Get<T>() where T : Component
    {
        var c = GetComponent<T>();
        return c ? c : gameObject.AddComponent<T>();
    }
}
