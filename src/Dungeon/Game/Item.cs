/*
 * Holds the values of one inventory item in public, mutable fields that the constructor fills,
 * with zero or empty defaults for the optional arguments. The static factories build fixed
 * presets, and each call returns a new instance.
 */
using UnityEngine;

namespace Dungeon.Game
{
    [System.Serializable]
    public class Item
    {
        public string Name;
        public ItemType Type;
        public int WeaponModifier;
        public int Damage;
        public int ArmorBonus;
        public string Description;

        public Item(string name, ItemType type, int weaponMod = 0, int damage = 0, int armor = 0, string desc = "")
        {
            Name = name;
            Type = type;
            WeaponModifier = weaponMod;
            Damage = damage;
            ArmorBonus = armor;
            Description = desc;
        }

        /// <summary>
        /// In the melee presets WeaponModifier equals Damage (3, 5, 8), while Bow splits them as 6
        /// and 4. Ring sets only ArmorBonus to 2, which matches its description.
        /// </summary>
        public static Item Dagger() => new Item("Кинжал", ItemType.Melee, 3, 3, 0, "Лёгкий, легко попасть");
        public static Item Sword() => new Item("Меч", ItemType.Melee, 5, 5, 0, "Сбалансированный");
        public static Item Axe() => new Item("Топор", ItemType.Melee, 8, 8, 0, "Сложно попасть, но больно");
        public static Item Bow() => new Item("Лук", ItemType.Ranged, 6, 4, 0, "Атака с расстояния");
        /// <summary>
        /// Potion carries no numbers. The 5 HP exists only in its description text; the heal is
        /// applied by Player.UseQuickPotion.
        /// </summary>
        public static Item Potion() => new Item("Зелье HP", ItemType.Potion, 0, 0, 0, "Восстанавливает 5 HP");
        public static Item Ring() => new Item("Кольцо", ItemType.Ring, 0, 0, 2, "+2 к защите");
    }
}
