using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns enemies inside its collider through spawn events, tracking live enemies and a target
/// count that respawns and quests adjust.
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class EnemySpawner : MonoBehaviour, IWorldGridCellElement
{
    public WorldGridCell cell { get; set; }

    public bool isCellActive;

    Transform cachedTransform;

    public string enemyId;
	public int maxEnemies;

	/// <remarks>
	/// If set to anything other than `0`, the number of maximum enemies will
	/// be recycled if there are not enough. Set this value to `0` if you want
	/// the spawner to only spawn the max amount of enemies once.
	/// </remarks>
	public int respawnTime;

	public int minLevel;

	/// <summary>
	/// This value is multiplied with the player's level, and used as the 
	/// level of the enemy if it is greater than the min level.
	/// </summary>
	[Tooltip("This value is multiplied with the player's level, and used as the level of the enemy if it is greater than the min level.")]
	public float levelModifier;
	
	float elapsed;

	/// <summary>
	/// The collider describes the spawning region. Used with physic overlap 
	/// checks for randomized point spawning within.
	/// </summary>
	/// <remarks>
	/// Cannot use `Collider` as a type because it causes weird spawner-player
	/// edge case collision bugs.
	/// </remarks>
	Collider2D spawnArea;

    public bool isQuestObjective { get; private set; }

    [Header("Quest")]
    public string spawnerId;
    public bool isQuestOnly;
    public bool isQuestActivated;

    public int spawnCount;

    [Header("Debug Info")]
	public List<Enemy> enemies = new List<Enemy>();

	void Awake()
	{
        cachedTransform = transform;
		spawnArea = GetComponent<Collider2D>();
		spawnArea.isTrigger = true;

        isQuestObjective = false;

        // Quest-only spawners start empty until Activate sets the count to maxEnemies.
        spawnCount = isQuestOnly ? 0 : maxEnemies;
    }

    public Vector3 GetPosition()
    {
        return cachedTransform.position;
    }

    public void OnGridCellBecameActive()
    {
        isCellActive = true;

        // Quest-only spawners stay inactive with the cell unless a quest has activated them.
        if (!isQuestOnly)
        {
            this.gameObject.SetActive(true);
        }

        if (isQuestActivated)
        {
            this.gameObject.SetActive(true);
        }

        // Refills up to spawnCount; with more live enemies than spawnCount the result is negative
        // and nothing spawns.
        var recycleCount = spawnCount - enemies.Count;
        for (int i = 0; i < recycleCount; i++)
            SpawnEnemy();
    }

    public void OnGridCellBecameInactive()
    {
        isCellActive = false;

        if (!isQuestOnly)
        {
            this.gameObject.SetActive(false);
        }

        if (isQuestActivated)
        {
            isCellActive = false;
            this.gameObject.SetActive(false);
        }

        var enemyArray = enemies.ToArray();

        for (int i = 0, count = enemyArray.Length; i < count; ++i)
        {
            var enemy = enemyArray[i];
            // Enemies still standing in an active cell are kept; only those in inactive cells
            // despawn.
            if (!enemy.isCellActive)
            {
                enemy.Despawn();
            }
        }
    }

    public void OnGridCellReset()
    {
        isCellActive = false;
    }

    void Update() 
	{
		if (Game.instance.IsPaused) return;

		// Respawn timer
		if (respawnTime > 0 && spawnCount < maxEnemies)
		{
			elapsed += Time.deltaTime;
            
			// With respawnTime 5, one enemy returns every 5 unpaused seconds until maxEnemies is
			// reached.
			if (elapsed >= respawnTime) {
                    spawnCount++;
                    SpawnEnemy();
				elapsed = 0;
			}
		}
	}

	void SpawnEnemy()
	{
		Game.gameStream.Publish(new EnemySpawnerEvent
		{
			type = EnemySpawnerEvent.EventType.SPAWN,
			spawner = this
		});
	}

    public void SpawnAll()
    {
        var recycleCount = spawnCount - enemies.Count;
        for (int i = 0; i < recycleCount; i++)
            SpawnEnemy();

    }

	public void OnEnemySpawned(Enemy enemy)
	{
		enemies.Add(enemy);
        enemy.SetIsQuestObjective(isQuestObjective);
    }

	public void OnEnemyDespawned(Enemy enemy)
	{
		enemies.Remove(enemy);
	}

	///
	/// Notify spawner that an enemy died
	///
	public void OnEnemyDied(Enemy enemy)
	{
        // Lowered so the respawn timer in Update knows there is a slot to refill.
        spawnCount--;
        enemies.Remove(enemy);

		// If this enemy spawner isn't respawning,
		// publish the "cleared" event once all enemies are defeated
		if (respawnTime == 0 && enemies.Count == 0) {
			Game.gameStream.Publish(new EnemySpawnerEvent
			{
				type = EnemySpawnerEvent.EventType.CLEARED,
				spawner = this
			});
		}
	}

	/// <summary>
	/// Returns a random point contained by the collider on the spawner.
	/// </summary>
	/// <remarks>
	/// Do not attempt to convert this method to operate with the base class
	/// `Collider` type because returning a random point contained by it 
	/// is an admittedly edge case. This call should never get anywhere
	/// near those operations if given spawnAreas of type `CircleCollider2D`, 
	/// `BoxCollider2D`, or `PolygonCollider2D`;
	/// otherwise you'll waste a lot of cycles and bring the game to a crawl.
	/// </remarks>
	public Vector2 GetRandomPointInSpawner() 
	{
		Vector3 randomPos = transform.position;

		var spawnCircle = spawnArea as CircleCollider2D;
        if (spawnCircle) {
			// Uniform inside the circle; radius is used unscaled and the collider offset is
			// ignored.
			Vector2 randomInRainbowCircle = (Vector2)Random.insideUnitCircle * spawnCircle.radius;

			randomPos.x += randomInRainbowCircle.x;
			randomPos.y += randomInRainbowCircle.y;
		}
		
		var spawnBox = spawnArea as BoxCollider2D;
		if (spawnBox) {
			// Random.value minus 0.5 spans half the size either way: size.x 4 gives an offset from
			// -2 to 2.
			float randomHori = (Random.value - 0.5f) * spawnBox.size.x;
			float randomVert = (Random.value - 0.5f) * spawnBox.size.y;

			randomPos.x += randomHori;
			randomPos.y += randomVert;
		}
		
		var spawnPoly = spawnArea as PolygonCollider2D;
		if (spawnPoly) {
            // Bounds of an inactive collider are not reliable, so the spawner's own position is
            // returned instead.
            if (!spawnPoly.gameObject.activeInHierarchy)
                return randomPos;
			bool isInside = false;
			Vector2 randomInPoly;

			// Rejection sampling: keeps drawing inside the bounds until a point lands in the
			// polygon; thin shapes need many tries.
			do {
				randomInPoly.x = Random.Range(spawnPoly.bounds.min.x, spawnPoly.bounds.max.x);
				randomInPoly.y = Random.Range(spawnPoly.bounds.min.y, spawnPoly.bounds.max.y);

				isInside = spawnPoly.OverlapPoint(randomInPoly);
			} while (!isInside);

			randomPos.x = randomInPoly.x;
			randomPos.y = randomInPoly.y;
		}
		
		return randomPos;
	}

    public void Activate()
    {
        enabled = true;
        isQuestActivated = true;
        SetIsQuestObjective(true);

        // Set before spawning so the refill below fills the spawner to full.
        spawnCount = maxEnemies;

        if (isCellActive)
        {
            var recycleCount = spawnCount - enemies.Count;
            for (int i = 0; i < recycleCount; i++)
                SpawnEnemy();
        }
    }

    public void Deactivate()
    {
        isQuestActivated = false;
        
        spawnCount = 0;

        // Copied because Despawn can remove enemies from the list while it is iterated.
        var list = this.enemies.ToArray();
        foreach(var e in list)
        {
            e.Despawn();
        }

        enabled = false;
    }

    public void SetIsQuestObjective(bool isQuestObjective)
    {
        this.isQuestObjective = isQuestObjective;
        // Already spawned enemies get the flag too; new ones get it in OnEnemySpawned.
        foreach(var e in enemies)
        {
            e.SetIsQuestObjective(isQuestObjective);
        }
    }
}
