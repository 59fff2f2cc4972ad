using System;
using UnityEngine;
using UniRx;

/// <summary>
/// A world map enemy made by EnemyManager for its spawner.
/// </summary>
[RequireComponent(typeof(CircleCollider2D))]
public class Enemy : MonoBehaviour
{
    public EnemySpawner spawner;
    public int level;

    /// <summary>
    /// Whether the enemy stands in an active grid cell; WorldGrid updates it before a spawner's
    /// cell goes inactive.
    /// </summary>
    public bool isCellActive;

    public bool isQuestObjective;

    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Enemy");
    }

    public void SetIsQuestObjective(bool isQuestObjective)
    {
        this.isQuestObjective = isQuestObjective;
    }

    /// <summary>
    /// Removes the enemy without counting it as killed.
    /// </summary>
    public void Despawn()
    {
        spawner.OnEnemyDespawned(this);
        Destroy(gameObject);
    }
}

/// <summary>
/// Turns spawner SPAWN events into enemies.
/// </summary>
public class EnemyManager
{
    public EnemyManager()
    {
        Game.gameStream.EventsOfType<EnemySpawnerEvent>()
            .Where(e => e.type == EnemySpawnerEvent.EventType.SPAWN)
            .Subscribe(e => Spawn(e.spawner));
    }

    void Spawn(EnemySpawner spawner)
    {
        var enemy = new GameObject(spawner.enemyId).AddComponent<Enemy>();
        enemy.transform.position = spawner.GetRandomPointInSpawner();
        enemy.spawner = spawner;
        enemy.level = Math.Max(spawner.minLevel,
            (int)(spawner.levelModifier * Game.instance.gameData.player.progression.level.Value));
        enemy.isCellActive = spawner.isCellActive;

        spawner.OnEnemySpawned(enemy);
    }
}
