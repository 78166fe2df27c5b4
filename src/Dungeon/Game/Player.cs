/*
 * Keeps the single player's stats, HP, AP, grid position and inventory arrays. MoveTo asks
 * GridManager for a path and queues it; Update then takes one step every 0.15 s, paying 1 AP per
 * step in combat and halting if the next cell became occupied. Initialize must run after the class
 * stats are set, since it copies MaxHp and hands out the starting kit. Inventory cells are
 * addressed by slot kind and index through DirectSetSlot.
 */
using System.Collections.Generic;
using UnityEngine;
using Dungeon.Map;

namespace Dungeon.Game
{
    public class Player : MonoBehaviour
    {
        public static Player Instance { get; private set; }

        // Статы класса (задаёт LevelLoader.ApplyClass), по умолчанию — мечник
        public int MaxHp { get; set; } = 22;
        public int Damage { get; set; } = 5;
        public int AttackRange { get; set; } = 1;
        public int WeaponModifier { get; set; } = 7;

        public int CurrentHp { get; private set; }
        public int CurrentAP { get; set; }
        /// <summary>
        /// Fixed at 3; each new player turn refills CurrentAP to it.
        /// </summary>
        public int MaxAP { get; } = 3;
        public Vector2Int GridPosition { get; private set; }

        // Инвентарь
        public Item MeleeSlot { get; private set; }
        public Item RangedSlot { get; private set; }
        /// <summary>
        /// The ring and potion array sizes match the 10 ring and 3 potion slots the dungeon scene
        /// builds.
        /// </summary>
        public Item[] RingSlots { get; } = new Item[10];
        public Item[] QuickPotions { get; } = new Item[3];
        public Item[] BackpackGrid { get; } = new Item[10];

        private const float StepTime = 0.15f;
        private readonly Queue<Vector2Int> path = new Queue<Vector2Int>();
        private float stepTimer;
        private bool payAP;

        private void Awake()
        {
            Instance = this;
        }

        public void Initialize(Vector2Int spawn)
        {
            SetPosition(spawn);
            // Copies MaxHp here, so the class stats must already be assigned.
            CurrentHp = MaxHp;
            CurrentAP = MaxAP;

            // Стартовый набор
            for (int i = 0; i < QuickPotions.Length; i++)
                QuickPotions[i] = Item.Potion();
            BackpackGrid[0] = Item.Dagger();
            BackpackGrid[1] = Item.Sword();
            BackpackGrid[2] = Item.Axe();
            BackpackGrid[3] = Item.Bow();
            BackpackGrid[4] = Item.Ring();
        }

        // free — в исследовании; в бою путь режется по AP, шаг стоит 1 AP
        public void MoveTo(Vector2Int target, bool free)
        {
            var steps = GridManager.Instance.FindPath(GridPosition, target);
            // На клетку врага не встаём
            if (steps.Count > 0 && GridManager.IsBlockedByEntity?.Invoke(steps[steps.Count - 1]) == true)
                steps.RemoveAt(steps.Count - 1);
            // In combat the path is cut to the AP left, e.g. 2 AP and 5 steps leaves 2.
            if (!free && steps.Count > CurrentAP)
                steps.RemoveRange(CurrentAP, steps.Count - CurrentAP);

            // Clearing first makes a new order replace the old path instead of appending to it.
            StopMovement();
            foreach (var s in steps) path.Enqueue(s);
            payAP = !free;
            Debug.Log($"Игрок идёт к ({target.x},{target.y}): шагов {steps.Count}");
        }

        public void StopMovement()
        {
            path.Clear();
            stepTimer = 0f;
        }

        private void Update()
        {
            if (path.Count == 0) return;
            stepTimer += Time.deltaTime;
            if (stepTimer < StepTime) return;
            // Subtracting StepTime instead of zeroing keeps the leftover time, so the pace
            // averages one step per 0.15 s.
            stepTimer -= StepTime;

            var next = path.Dequeue();
            // Клетку мог занять враг
            if (GridManager.IsBlockedByEntity?.Invoke(next) == true)
            {
                // The whole remaining path is dropped and no AP is charged for the blocked step.
                StopMovement();
                return;
            }
            SetPosition(next);
            if (payAP) CurrentAP--;
        }

        private void SetPosition(Vector2Int pos)
        {
            GridPosition = pos;
            transform.position = GridManager.Instance.ToWorld(pos, transform.position.z);
        }

        public void TakeDamage(int amount)
        {
            CurrentHp = Mathf.Max(0, CurrentHp - amount);
        }

        public void Heal(int amount)
        {
            CurrentHp = Mathf.Min(MaxHp, CurrentHp + amount);
        }

        public void UseQuickPotion(int index)
        {
            // An empty slot gives null here, which is not Potion, so nothing happens.
            if (QuickPotions[index]?.Type != ItemType.Potion) return;
            QuickPotions[index] = null;
            // Heals 5, capped at MaxHp.
            Heal(5);
        }

        public void DirectSetSlot(SlotKind kind, int index, Item item)
        {
            // index is used as given: 0 to 9 for rings and backpack, 0 to 2 for potions, ignored
            // for melee and ranged.
            switch (kind)
            {
                case SlotKind.Melee:       MeleeSlot = item; break;
                case SlotKind.Ranged:      RangedSlot = item; break;
                case SlotKind.Ring:        RingSlots[index] = item; break;
                case SlotKind.QuickPotion: QuickPotions[index] = item; break;
                case SlotKind.Backpack:    BackpackGrid[index] = item; break;
            }
        }

        public void DirectClearSlot(SlotKind kind, int index) => DirectSetSlot(kind, index, null);

        public void AddToBackpack(Item item)
        {
            // Takes the first empty cell; when the backpack is full the item is not stored.
            int i = System.Array.IndexOf(BackpackGrid, null);
            if (i >= 0) BackpackGrid[i] = item;
        }
    }
}
