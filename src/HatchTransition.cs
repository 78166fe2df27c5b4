/*
 * Opens a descend panel when the hatch is clicked near the player. Confirming raises the session
 * level by one and loads the next scene, which SetNextScene can change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Dungeon.Map;
using Dungeon.Game;

/// <summary>
/// Люк в подземелье: подошёл — кликнул — панель спуска — переход
/// на следующую сцену.
/// </summary>
public class HatchTransition : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private GameObject descendPanel;
    [SerializeField] private Button yesBtn;
    [SerializeField] private Button noBtn;

    [Header("Следующая сцена")]
    [SerializeField] private string nextScene = "Dungeon2";

    public void SetNextScene(string scene) => nextScene = scene;

    private void Start()
    {
        if (descendPanel) descendPanel.SetActive(false);
        yesBtn?.onClick.AddListener(Descend);
        noBtn?.onClick.AddListener(() => descendPanel.SetActive(false));
    }

    private void OnMouseDown()
    {
        if (Player.Instance == null) return;
        // With a tile size of 1 the limit is 1.5 units. Straight and diagonal neighbours (about
        // 1.41 away) can click; a tile two away cannot.
        float tileSize = GridManager.Instance.TileSize;
        // Только когда рядом: расстояние не больше полутора клеток
        if (Vector3.Distance(Player.Instance.transform.position, transform.position) > tileSize * 1.5f)
            return;
        if (descendPanel) descendPanel.SetActive(true);
    }

    private void Descend()
    {
        if (GameSession.Instance != null)
        {
            GameSession.Instance.SetLevel(GameSession.Instance.CurrentLevel + 1);
            // Only a scene named End counts as a win, and the outcome is recorded before the scene
            // loads.
            if (nextScene == "End")   // переход в финальную сцену — фиксируем исход
                GameSession.Instance.SetOutcome(true);
        }
        SceneManager.LoadScene(nextScene);
    }
}
