/*
 * Builds a dungeon scene from a JSON level. Start picks the path, parses it into LevelJson and
 * hands the tile grid to GridManager. It then spawns the player, the enemies, an optional hatch
 * and buff loot, and finally registers the entity-blocking check. The player's prefab and stats
 * depend on the class stored in GameSession. Loot for buffs already owned is skipped, so each buff
 * is offered once per run. Grid coordinates from the JSON become world positions when multiplied
 * by GridManager's tile size.
 */
using UnityEngine;
using Dungeon.Map;
using Dungeon.Game;

public class LevelLoader : MonoBehaviour
{
    [Header("Префабы врагов")]
    [SerializeField] private GameObject ratPrefab;
    [SerializeField] private GameObject goblinPrefab;

    [Header("Префаб игрока")]
    [SerializeField] private GameObject swordsmanPrefab;
    [SerializeField] private GameObject magePrefab;

    [Header("Уровень (0 = из GameSession)")]
    [SerializeField] private int overrideLevel = 0;

    [Header("Люк")]
    [SerializeField] private GameObject hatchPrefab;
    [SerializeField] private string nextDungeonScene = "Dungeon2";

    void Start()
    {
        // A positive overrideLevel wins, then the session's level, then level 1; for overrideLevel
        // 3 the path is Levels/dungeon3.
        string path = overrideLevel > 0
            ? $"Levels/dungeon{overrideLevel}"
            : (GameSession.Instance != null ? GameSession.Instance.LevelJsonPath() : "Levels/dungeon1");

        Debug.Log($"LevelLoader: сцена={UnityEngine.SceneManagement.SceneManager.GetActiveScene().name} overrideLevel={overrideLevel} sessionLevel={GameSession.Instance?.CurrentLevel} → загружаю {path}");

        var jsonFile = Resources.Load<TextAsset>(path);
        // Without the JSON nothing is built: no map, player or enemies.
        if (jsonFile == null)
        {
            Debug.LogError($"LevelLoader: файл не найден по пути Resources/{path}.json");
            return;
        }
        Debug.Log($"LevelLoader: файл загружен успешно — {path}");

        var data = JsonUtility.FromJson<LevelJson>(jsonFile.text);

        LoadMap(data);
        SpawnPlayer(data);
        SpawnEnemies(data);
        SpawnHatch(data);
        SpawnLoot(data);
        SetupEntityBlocking();
    }

    void LoadMap(LevelJson data)
    {
        int h = data.map.Length;
        // The width comes from the first row; three rows of five values give an int[3, 5] indexed
        // [y, x].
        int w = h > 0 ? data.map[0].row.Length : 0;
        var map = new int[h, w];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                map[y, x] = data.map[y].row[x];
        GridManager.Instance.LoadLevel(map);
    }

    void SpawnPlayer(LevelJson data)
    {
        var spawnPos = new Vector2Int(data.playerSpawnX, data.playerSpawnY);

        // Without a GameSession the swordsman prefab is used and ApplyClass is skipped.
        bool isMage = GameSession.Instance != null &&
                      GameSession.Instance.SelectedClass == CharacterClass.Mage;

        var prefab = isMage ? magePrefab : swordsmanPrefab;

        // When no prefab is assigned, a bare GameObject gets a Player component added.
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("Player");
        var player = go.GetComponent<Player>();
        if (player == null) player = go.AddComponent<Player>();

        if (GameSession.Instance != null)
            ApplyClass(player, GameSession.Instance.SelectedClass);

        // Class stats are set before Initialize is called with the spawn cell.
        player.Initialize(spawnPos);
    }

    void ApplyClass(Player player, CharacterClass cls)
    {
        if (cls == CharacterClass.Mage)
        {
            player.Damage        = 3;
            player.AttackRange   = 4;    // дальность по классам
            player.WeaponModifier = 6;
            player.MaxHp         = 16;
        }
        else
        {
            player.Damage        = 5;
            player.AttackRange   = 1;
            player.WeaponModifier = 7;
            player.MaxHp         = 22;
        }
    }

    void SpawnEnemies(LevelJson data)
    {
        foreach (var e in data.enemies)
        {
            var prefab = GetPrefab(e.type);
            GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("Enemy_" + e.type);

            // Renamed to type and spawn cell, for example goblin_4_7, replacing the prefab's clone
            // name.
            go.name = $"{e.type}_{e.spawnX}_{e.spawnY}";
            var enemy = go.GetComponent<Enemy>();
            if (enemy == null) enemy = go.AddComponent<Enemy>();

            // Stats from the JSON are applied before Initialize, as in SpawnPlayer.
            enemy.ApplyData(e);
            enemy.Initialize(new Vector2Int(e.spawnX, e.spawnY));
        }
    }

    GameObject GetPrefab(string type) => type switch
    {
        "rat"    => ratPrefab,
        "goblin" => goblinPrefab,
        _        => null
    };

    void SpawnHatch(LevelJson data)
    {
        // Hatch coordinates of -1, the defaults, leave the level without a hatch.
        if (data.hatchSpawnX < 0 || data.hatchSpawnY < 0) return;

        float tileSize = GridManager.Instance.TileSize;
        // Hatch cell (3, 7) with tile size 1 lands at (3, 7, -0.5).
        var worldPos = new Vector3(data.hatchSpawnX * tileSize, data.hatchSpawnY * tileSize, -0.5f);

        GameObject go = hatchPrefab != null
            ? Instantiate(hatchPrefab, worldPos, Quaternion.identity)
            : new GameObject("Hatch");

        // Needed for the fallback object, which Instantiate did not position.
        go.transform.position = worldPos;

        var hatch = go.GetComponent<HatchTransition>();
        if (hatch == null) hatch = go.AddComponent<HatchTransition>();
        hatch.SetNextScene(nextDungeonScene);
    }

    void SpawnLoot(LevelJson data)
    {
        if (data.loot == null) return;

        float tileSize = GridManager.Instance.TileSize;

        foreach (var l in data.loot)
        {
            // Не спавним предмет, если игрок уже носит бафф с таким же именем
            if (GameSession.Instance != null && IsBuffAlreadyOwned(l.buff))
                continue;

            var go = new GameObject("Loot_" + l.buff);
            go.transform.position = new Vector3(l.spawnX * tileSize, l.spawnY * tileSize, -0.5f);

            var pickup = go.AddComponent<ItemPickup>();
            // GridPosition is set before Init, and it is what ItemPickup compares with the
            // player's cell; without a GameSession every loot entry spawns.
            pickup.GridPosition = new Vector2Int(l.spawnX, l.spawnY);
            pickup.Init(l.buff);
        }
    }

    bool IsBuffAlreadyOwned(string buff)
    {
        switch (buff)
        {
            case "odd_restore":   return GameSession.Instance.BuffOddRestore;
            case "bonus_roll":    return GameSession.Instance.BuffBonusRoll;
            case "extended_crit": return GameSession.Instance.BuffExtendedCrit;
            // Unknown buff ids count as not owned, so their loot always spawns.
            default:              return false;
        }
    }

    // Регистрирует проверку блокировки через GridManager для всех живых экземпляров
    void SetupEntityBlocking()
    {
        // The static delegate is replaced on every load. It reports a cell as blocked when the
        // player or any enemy not marked dead stands there, searching the scene for enemies on
        // each call.
        GridManager.IsBlockedByEntity = pos =>
        {
            if (Player.Instance != null && Player.Instance.GridPosition == pos) return true;

            foreach (var e in FindObjectsByType<Enemy>())
                if (!e.IsDead && e.GridPosition == pos) return true;

            return false;
        };
    }
}
