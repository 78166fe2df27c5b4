/*
 * Shapes read by JsonUtility from a level's JSON; the field initialisers are the values used when
 * the JSON omits a field.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelJson
{
    public int width = 20;
    public int height = 20;
    public int playerSpawnX = 1;
    public int playerSpawnY = 1;
    /// <summary>
    /// A negative coordinate means the level has no hatch.
    /// </summary>
    public int hatchSpawnX = -1;
    public int hatchSpawnY = -1;

    // Обернуто в класс для корректной сериализации через JsonUtility
    public MapRow[]      map      = new MapRow[0];
    public EnemyJson[]   enemies  = new EnemyJson[0];
    public ItemLootJson[] loot     = new ItemLootJson[0];
}

[Serializable]
public class MapRow
{
    /// <summary>
    /// Each MapRow is one y row, read as map[y].row[x] into the grid.
    /// </summary>
    public int[] row = new int[0];
}

[Serializable]
public class EnemyJson
{
    /// <summary>
    /// Matched by LevelLoader to the rat or goblin prefab; other types spawn without a prefab.
    /// </summary>
    public string   type           = "rat";
    public int      spawnX         = 5;
    public int      spawnY         = 5;
    public int      maxHp          = 8;
    public int      damage         = 2;
    public int      detectionRadius = 3;
    public int      attackRange    = 1;
    public int      enemyModifier  = 3;
    public int      attackModifier = 1;
    public int      combatMoveRange = 2;
    public float    moveSpeed      = 1.5f;
    public Vec2Json[] patrolPoints = new Vec2Json[0];
}

[Serializable]
public class ItemLootJson
{
    /// <summary>
    /// A buff id matching an entry in Resources/Buffs/buffs and a GameSession flag.
    /// </summary>
    public string buff  = "odd_restore";
    public int    spawnX = 5;
    public int    spawnY = 5;
}

[Serializable]
public class Vec2Json
{
    public int x, y;
    public Vector2Int ToVector2Int() => new Vector2Int(x, y);
}
