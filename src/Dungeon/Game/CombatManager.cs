/*
 * Runs turn-based fights. StartCombat picks the living enemies near the trigger cell and opens a
 * player turn with full AP. On that turn SelectAction chooses Move or Attack and HandleTileClick
 * carries it out; an attack spends 1 AP on a DiceRoller roll whose callback applies damage and
 * ends combat once every fighter is dead. EndPlayerTurn starts the EnemyTurn coroutine, after
 * which the player gets a new turn unless their HP reached 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dungeon.Map;

namespace Dungeon.Game
{
    public class CombatManager : MonoBehaviour
    {
        public static CombatManager Instance { get; private set; }

        public bool IsPlayerTurn { get; private set; }
        public CombatAction SelectedAction { get; private set; }

        private readonly List<Enemy> fighters = new List<Enemy>();
        private bool rolling;

        private void Awake()
        {
            Instance = this;
        }

        // В бой вступают живые враги в радиусе от точки срабатывания
        public void StartCombat(Vector2Int triggerPos, int radius)
        {
            // The roster is fixed here; an enemy outside the radius at this moment does not join
            // later, even if it comes closer.
            fighters.Clear();
            foreach (var e in FindObjectsByType<Enemy>())
                if (!e.IsDead && GridManager.Distance(e.GridPosition, triggerPos) <= radius)
                    fighters.Add(e);
            StartPlayerTurn();
        }

        private void StartPlayerTurn()
        {
            IsPlayerTurn = true;
            SelectedAction = CombatAction.None;
            Player.Instance.CurrentAP = Player.Instance.MaxAP;
        }

        public void SelectAction(CombatAction action)
        {
            if (IsPlayerTurn) SelectedAction = action;
        }

        public void HandleTileClick(Vector2Int pos)
        {
            // rolling stays true until the dice callback runs, so a second click cannot start
            // another attack meanwhile.
            if (!IsPlayerTurn || rolling) return;
            var p = Player.Instance;

            if (SelectedAction == CombatAction.Move)
            {
                // free is false, so Player trims the path to the current AP and charges 1 AP per
                // step taken.
                p.MoveTo(pos, false);
                return;
            }
            if (SelectedAction != CombatAction.Attack || p.CurrentAP < 1) return;

            var target = fighters.Find(e => !e.IsDead && e.GridPosition == pos);
            // Reach uses Manhattan distance, e.g. player (2,3) and enemy (3,4) are 2 apart, out of
            // reach for AttackRange 1.
            if (target == null || GridManager.Distance(p.GridPosition, pos) > p.AttackRange) return;

            // Оружие из слота ближнего боя, иначе — статы класса
            var w = p.MeleeSlot;
            int mod = w != null ? w.WeaponModifier : p.WeaponModifier;
            int dmg = w != null ? w.Damage : p.Damage;
            var s = GameSession.Instance;
            int bonus = s?.BuffBonusRoll == true ? 2 : 0;
            // BonusRoll adds 2 to the roll and ExtendedCrit lowers the crit threshold from 20 to
            // 18; with no session neither applies.
            int crit = s?.BuffExtendedCrit == true ? 18 : 20;

            p.CurrentAP--;
            rolling = true;
            DiceRoller.Instance.Roll(mod + target.Data.enemyModifier, bonus, crit, (hit, rolled) =>
            {
                rolling = false;
                // A rolled value at or above crit doubles the damage, e.g. 5 becomes 10 when a 19
                // is rolled under ExtendedCrit.
                if (hit) target.TakeDamage(rolled >= crit ? dmg * 2 : dmg);
                if (s?.BuffOddRestore == true && rolled % 2 == 1) p.Heal(1);
                // Checked after every attack, hit or miss.
                if (fighters.TrueForAll(e => e.IsDead)) GameManager.Instance.ExitCombat();
            });
        }

        public void EndPlayerTurn()
        {
            if (!IsPlayerTurn || rolling) return;
            // Clearing IsPlayerTurn first makes clicks and action choices ignored during the enemy
            // turn; StopMovement drops any unfinished steps.
            IsPlayerTurn = false;
            SelectedAction = CombatAction.None;
            Player.Instance.StopMovement();
            StartCoroutine(EnemyTurn());
        }

        // Ход врагов: по очереди подходят и атакуют
        private IEnumerator EnemyTurn()
        {
            var p = Player.Instance;
            foreach (var e in fighters)
            {
                if (e.IsDead) continue;
                yield return new WaitForSeconds(0.4f);

                // The loop stops at combatMoveRange steps, before the last step (the player's
                // cell), or once within attackRange, e.g. range 3 on a 5-step path moves at most 3
                // tiles.
                var steps = GridManager.Instance.FindPath(e.GridPosition, p.GridPosition);
                // Последний шаг пути — клетка игрока, на неё не встаём
                for (int i = 0; i < e.Data.combatMoveRange && i < steps.Count - 1
                     && GridManager.Distance(e.GridPosition, p.GridPosition) > e.Data.attackRange; i++)
                {
                    yield return new WaitForSeconds(0.15f);
                    e.SetPosition(steps[i]);
                }
                if (GridManager.Distance(e.GridPosition, p.GridPosition) > e.Data.attackRange) continue;

                int armor = 10;
                foreach (var r in p.RingSlots)
                    if (r != null) armor += r.ArmorBonus;
                // Random.Range with ints excludes 21, so the die is 1 to 20; armor is 10 plus ring
                // bonuses, e.g. two +1 rings give 12, and a 9 with modifier 3 hits.
                int roll = Random.Range(1, 21) + e.Data.attackModifier;
                bool hit = roll >= armor;
                Debug.Log($"{e.name} атакует: {roll} против {armor} — {(hit ? "попадание" : "промах")}");
                if (!hit) continue;

                p.TakeDamage(e.Data.damage);
                if (p.CurrentHp <= 0)
                {
                    // yield break skips StartPlayerTurn, so no further turn starts after the End
                    // scene is requested.
                    GameSession.Instance?.SetOutcome(false);
                    SceneManager.LoadScene("End");
                    yield break;
                }
            }
            StartPlayerTurn();
        }
    }
}
