/*
 * Routes left mouse clicks on the game world either to player movement or to the combat manager,
 * depending on a two-value mode held in currentState. A static instance, found lazily and guarded
 * in Awake, lets other code call EnterCombat and ExitCombat, which flip the mode and switch music.
 * Each click is turned into grid coordinates by dividing the world position by the tile size and
 * rounding. Clicks over UI or outside the grid are dropped. Start also destroys every EventSystem
 * but one.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using Dungeon.Map;
using Dungeon.Core;
using System.Linq;

namespace Dungeon.Game
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Serialized, so the starting mode can be changed in the inspector.
        /// </summary>
        [SerializeField]
        private GameState currentState = GameState.Exploration;

        private static GameManager instance;
        public static GameManager Instance
        {
            get
            {
                // Covers access before Awake has run; it still returns null if the scene has no
                // GameManager.
                if (instance == null)
                {
                    instance = FindAnyObjectByType<GameManager>();
                }
                return instance;
            }
        }

        public GameState CurrentState => currentState;

        private void Awake()
        {
            // The first registered instance wins, and later copies destroy their whole GameObject
            // before they can register.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
        }

        private void Start()
        {
            // Один EventSystem на сцену
            var allEs = FindObjectsByType<EventSystem>(FindObjectsSortMode.None);
            // With FindObjectsSortMode.None the order is unspecified, so which EventSystem
            // survives is not fixed.
            foreach (var es in allEs.Skip(1))
            {
                Destroy(es.gameObject);
            }
        }

        private void Update()
        {
            // Click-to-move + CombatManager
            var mouse = Mouse.current;
            // Only the frame the button goes down counts, so holding the button does not repeat
            // the move.
            if (mouse == null || !mouse.leftButton.wasPressedThisFrame) return;

            // Не реагировать на клик по UI-элементам
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return;

            var mouseScreen = mouse.position.ReadValue();
            Vector2 mouseWorldPos = Camera.main.ScreenToWorldPoint(mouseScreen);

            float tileSize = GridManager.Instance.TileSize;
            // Tile centres sit at multiples of tileSize, so with tileSize 1 a world x of 2.6 maps
            // to column 3 and -0.4 maps to 0.
            int gridX = Mathf.RoundToInt(mouseWorldPos.x / tileSize);
            int gridY = Mathf.RoundToInt(mouseWorldPos.y / tileSize);

            Tile clickedTile = GridManager.Instance.GetTile(gridX, gridY);
            if (clickedTile == null) return;

            if (currentState == GameState.Exploration)
            {
                if (clickedTile.IsWalkable() && Player.Instance != null)
                {
                    // Блокируем движение в клетку занятую врагом
                    if (GridManager.IsBlockedByEntity?.Invoke(clickedTile.Position) == true)
                    {
                        AudioManager.Instance?.PlayVoiceCantReach();
                        return;
                    }
                    Player.Instance.MoveTo(clickedTile.Position, true);
                }
                else if (!clickedTile.IsWalkable())
                {
                    AudioManager.Instance?.PlayVoiceCantReach();
                }
            }
            else if (currentState == GameState.Combat)
            {
                // Ищем объект под курсором — может быть и враг в клетке пола
                var col = UnityEngine.Physics2D.OverlapPoint(mouseWorldPos);
                // A hit enemy is targeted by its own GridPosition, so a collider reaching past its
                // cell still selects that enemy rather than the rounded tile.
                var clickedEnemyObj = col != null ? col.GetComponentInParent<Enemy>() : null;
                Vector2Int targetPos = clickedEnemyObj != null
                    ? clickedEnemyObj.GridPosition
                    : new Vector2Int(gridX, gridY);

                CombatManager.Instance?.HandleTileClick(targetPos);
            }
        }

        // Вызывается при игроке входит в зону врага
        public void EnterCombat(Vector2Int triggerPos)
        {
            // Makes repeated triggers harmless: music, splash and StartCombat run once per combat.
            if (currentState == GameState.Combat) return;

            currentState = GameState.Combat;
            // Halts any move in progress so the player does not keep walking once combat starts.
            Player.Instance?.StopMovement();

            AudioManager.Instance?.PlayBattleMusic();
            AudioManager.Instance?.PlayVoiceCombatStart();

            // Баннер через CombatUI
            FindAnyObjectByType<CombatUI>()?.ShowCombatSplash();

            CombatManager.Instance?.StartCombat(triggerPos, 8);
        }

        // Вызывается после победы над всеми врагами
        public void ExitCombat()
        {
            // Returns early when already exploring, so background music is not restarted.
            if (currentState == GameState.Exploration) return;
            currentState = GameState.Exploration;

            AudioManager.Instance?.PlayBackgroundMusic();
        }
    }
}
