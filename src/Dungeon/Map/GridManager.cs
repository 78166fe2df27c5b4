/*
 * Holds the walkability grid and finds paths on it. LoadLevel turns an int map into Tiles; until
 * it runs the grid is empty and every path comes back empty. FindPath is a breadth-first search
 * over the four neighbours that skips walls and cells IsBlockedByEntity reports as occupied,
 * except the target itself. ToWorld and Distance give world positions and Manhattan distances for
 * callers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon.Map
{
    public class GridManager : MonoBehaviour
    {
        public static GridManager Instance { get; private set; }

        // Занята ли клетка игроком или врагом (задаёт LevelLoader)
        public static Func<Vector2Int, bool> IsBlockedByEntity;

        [SerializeField] private float tileSize = 1f;
        public float TileSize => tileSize;

        // Центр клетки в мире (z — глубина объекта)
        public Vector3 ToWorld(Vector2Int pos, float z) => new Vector3(pos.x * tileSize, pos.y * tileSize, z);

        // Расстояние по клеткам: |dx| + |dy|
        public static int Distance(Vector2Int a, Vector2Int b) => Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);

        /// <summary>
        /// Indexed [x, y], transposed from the [y, x] map.
        /// </summary>
        private Tile[,] tiles = new Tile[0, 0];   // [x, y]

        /// <summary>
        /// No diagonals, matching the Manhattan Distance.
        /// </summary>
        private static readonly Vector2Int[] Dirs =
        {
            new Vector2Int(1, 0), new Vector2Int(-1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1)
        };

        private void Awake()
        {
            Instance = this;
        }

        // map[y, x]: 1 — пол, 0 — стена
        public void LoadLevel(int[,] map)
        {
            // Rows are y, e.g. a map of 3 rows by 5 columns gives tiles[5, 3]; only the value 1 is
            // floor.
            int h = map.GetLength(0), w = map.GetLength(1);
            tiles = new Tile[w, h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    tiles[x, y] = new Tile(new Vector2Int(x, y), map[y, x] == 1);
        }

        public Tile GetTile(int x, int y)
        {
            // Any cell off the grid is null, so searches and lookups treat it as a wall.
            if (x < 0 || y < 0 || x >= tiles.GetLength(0) || y >= tiles.GetLength(1)) return null;
            return tiles[x, y];
        }

        // Поиск в ширину; путь без from, последний шаг — to (цель может быть занята)
        public List<Vector2Int> FindPath(Vector2Int from, Vector2Int to)
        {
            var path = new List<Vector2Int>();
            var prev = new Vector2Int[tiles.GetLength(0), tiles.GetLength(1)];
            var seen = new bool[tiles.GetLength(0), tiles.GetLength(1)];
            // An off-grid start or the same cell returns an empty list.
            if (GetTile(from.x, from.y) == null || from == to) return path;

            var queue = new Queue<Vector2Int>();
            queue.Enqueue(from);
            seen[from.x, from.y] = true;
            while (queue.Count > 0)
            {
                var cur = queue.Dequeue();
                // Breadth-first order reaches the target by a shortest path in steps.
                if (cur == to) break;
                foreach (var d in Dirs)
                {
                    var next = cur + d;
                    var tile = GetTile(next.x, next.y);
                    if (tile == null || !tile.IsWalkable() || seen[next.x, next.y]) continue;
                    // The target is allowed even if occupied, so a path may end on a character's
                    // cell.
                    if (next != to && IsBlockedByEntity?.Invoke(next) == true) continue;
                    seen[next.x, next.y] = true;
                    prev[next.x, next.y] = cur;
                    queue.Enqueue(next);
                }
            }

            // Unreachable targets, walls included, also give an empty list.
            if (GetTile(to.x, to.y) == null || !seen[to.x, to.y]) return path;
            // Walks prev links back, e.g. (0,0) to (2,0) collects (2,0), (1,0), reversed to (1,0),
            // (2,0).
            for (var p = to; p != from; p = prev[p.x, p.y])
                path.Add(p);
            path.Reverse();
            return path;
        }
    }
}
