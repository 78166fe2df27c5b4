/*
 * One grid cell: its fixed position and whether it can be walked on.
 */
using UnityEngine;

namespace Dungeon.Map
{
    public class Tile
    {
        public Vector2Int Position { get; }
        private readonly bool walkable;

        public Tile(Vector2Int position, bool walkable)
        {
            Position = position;
            this.walkable = walkable;
        }

        public bool IsWalkable() => walkable;
    }
}
