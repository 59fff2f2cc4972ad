using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something under a WorldGrid that wakes and sleeps with its cell.
/// </summary>
public interface IWorldGridCellElement
{
    WorldGridCell cell { get; set; }
    Vector3 GetPosition();
    void OnGridCellBecameActive();
    void OnGridCellBecameInactive();
    void OnGridCellReset();
}

public class WorldGridCell
{
    public int x;
    public int y;
    public bool isActive;
    public List<IWorldGridCellElement> elements = new List<IWorldGridCellElement>();
}

/// <summary>
/// Splits the world into square cells and keeps the cells within `activeRange` cells of the
/// player active; elements hear when their cell becomes active or inactive.
/// </summary>
public class WorldGrid : MonoBehaviour
{
    [SerializeField]
    Player player;
    [SerializeField]
    float cellSize = 10f;
    [SerializeField]
    int activeRange = 1;

    Dictionary<(int, int), WorldGridCell> cells = new Dictionary<(int, int), WorldGridCell>();
    int centerX;
    int centerY;
    bool started;

    void Start()
    {
        foreach (var element in GetComponentsInChildren<IWorldGridCellElement>(true))
        {
            var position = element.GetPosition();
            var key = (Coord(position.x), Coord(position.y));
            if (!cells.TryGetValue(key, out var cell))
                cells[key] = cell = new WorldGridCell { x = key.Item1, y = key.Item2 };

            cell.elements.Add(element);
            element.cell = cell;
            element.OnGridCellReset();
        }
    }

    void Update()
    {
        Vector3 position = player.transform.position;
        int x = Coord(position.x);
        int y = Coord(position.y);
        if (started && x == centerX && y == centerY)
            return;

        started = true;
        centerX = x;
        centerY = y;

        // Cells left behind go first, so their spawners drop enemies before new cells spawn.
        foreach (var cell in cells.Values)
            if (cell.isActive && !IsActive(cell.x, cell.y))
                SetCellActive(cell, false);

        foreach (var cell in cells.Values)
            if (!cell.isActive && IsActive(cell.x, cell.y))
                SetCellActive(cell, true);
    }

    void SetCellActive(WorldGridCell cell, bool active)
    {
        cell.isActive = active;

        foreach (var element in cell.elements)
        {
            if (active)
            {
                element.OnGridCellBecameActive();
                continue;
            }

            // Enemies walk away from their spawner: each one is marked by the cell it stands in,
            // so the spawner keeps those still inside the active area and despawns the rest.
            var spawner = element as EnemySpawner;
            if (spawner != null)
                foreach (var enemy in spawner.enemies)
                    enemy.isCellActive = IsActive(Coord(enemy.transform.position.x), Coord(enemy.transform.position.y));

            element.OnGridCellBecameInactive();
        }
    }

    bool IsActive(int x, int y)
    {
        return Math.Abs(x - centerX) <= activeRange && Math.Abs(y - centerY) <= activeRange;
    }

    int Coord(float value)
    {
        return (int)Math.Floor(value / cellSize);
    }
}
