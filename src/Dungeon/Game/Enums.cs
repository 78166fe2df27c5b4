/*
 * Game mode, chosen combat action, item types and inventory slot kinds.
 */
namespace Dungeon.Game
{
    public enum GameState { Exploration, Combat }

    public enum CombatAction { None, Attack, Move }

    public enum ItemType { Melee, Ranged, Ring, Potion }

    public enum SlotKind { Melee, Ranged, Ring, QuickPotion, Backpack }
}
