/*
 * An enemy on the grid whose stats come from an EnemyJson that ApplyData must set before
 * Initialize places it, fills its HP and spawns its HP bar. Outside combat Update walks the patrol
 * route and calls EnterCombat when the player comes within detectionRadius; in combat
 * CombatManager moves it with SetPosition and damages it through TakeDamage.
 */
using UnityEngine;
using Dungeon.Map;

namespace Dungeon.Game
{
    public class Enemy : MonoBehaviour
    {
        [SerializeField] private EnemyHPBar hpBarPrefab;

        public EnemyJson Data { get; private set; }
        public Vector2Int GridPosition { get; private set; }
        public int CurrentHp { get; private set; }
        public int MaxHp { get; private set; }
        public bool IsDead => CurrentHp <= 0;

        private int patrolIndex;
        private float stepTimer;

        public void ApplyData(EnemyJson data) => Data = data;

        public void Initialize(Vector2Int pos)
        {
            SetPosition(pos);
            // Reads Data, so ApplyData has to come first; HP starts full.
            MaxHp = CurrentHp = Data.maxHp;
            if (hpBarPrefab != null)
                Instantiate(hpBarPrefab).Init(this);
        }

        public void SetPosition(Vector2Int pos)
        {
            GridPosition = pos;
            transform.position = GridManager.Instance.ToWorld(pos, transform.position.z);
        }

        public void TakeDamage(int amount)
        {
            // HP is clamped at 0, which is exactly when IsDead turns true.
            CurrentHp = Mathf.Max(0, CurrentHp - amount);
            Debug.Log($"{name}: -{amount} HP ({CurrentHp}/{MaxHp})");
            if (IsDead) Debug.Log($"{name} погибает");
        }

        // Патруль и обнаружение игрока — только в исследовании
        private void Update()
        {
            var gm = GameManager.Instance;
            var player = Player.Instance;
            if (IsDead || gm == null || player == null || gm.CurrentState != GameState.Exploration) return;

            if (GridManager.Distance(player.GridPosition, GridPosition) <= Data.detectionRadius)
            {
                gm.EnterCombat(GridPosition);
                return;
            }

            var points = Data.patrolPoints;
            if (points.Length == 0) return;
            stepTimer += Time.deltaTime;
            // A step is due every 1/moveSpeed seconds, e.g. moveSpeed 2 gives one tile per 0.5 s;
            // a speed of 0 yields infinity, so the enemy never steps. Resetting to 0 drops any
            // overshoot.
            if (stepTimer < 1f / Data.moveSpeed) return;
            stepTimer = 0f;

            // Standing on the current patrol point advances to the next, wrapping to the first
            // after the last.
            if (GridPosition == points[patrolIndex].ToVector2Int())
                patrolIndex = (patrolIndex + 1) % points.Length;
            var steps = GridManager.Instance.FindPath(GridPosition, points[patrolIndex].ToVector2Int());
            // A first step into an occupied cell is skipped and tried again on the next tick.
            if (steps.Count > 0 && GridManager.IsBlockedByEntity?.Invoke(steps[0]) != true)
                SetPosition(steps[0]);
        }
    }
}
