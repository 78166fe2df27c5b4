/*
 * Shows the game result on the end screen and wires a button that loads the menu scene. When a
 * reference is not assigned, it is found by scanning object names.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Dungeon.Game;

/// <summary>
/// EndScene: «Победа!» / «Поражение...» и «Вернуться в меню» — в MainMenu.
/// </summary>
public class EndScene : MonoBehaviour
{
    [SerializeField] private string menuScene = "MainMenu";

    [SerializeField] private TMP_Text resultText;
    [SerializeField] private Button returnBtn;

    private void Start()
    {
        BuffHUD.Instance?.ClearAllRows();

        if (resultText == null)
        {
            // Takes the first text whose lowercase name contains "result" or its Russian form. The
            // search is unsorted, so if several objects match, any one of them may be picked.
            foreach (var t in FindObjectsByType<TMP_Text>(FindObjectsSortMode.None))
            {
                string name = t.gameObject.name.ToLower();
                if (name.Contains("result") || name.Contains("результат"))
                { resultText = t; break; }
            }
            if (resultText == null)
                Debug.LogError("EndScene: resultText не найден — назначь вручную в Инспекторе!");
        }

        if (returnBtn == null)
        {
            foreach (var b in FindObjectsByType<Button>(FindObjectsSortMode.None))
            {
                string name = b.gameObject.name.ToLower();
                if (name.Contains("return") || name.Contains("menu") || name.Contains("назад"))
                { returnBtn = b; break; }
            }
        }

        if (resultText != null)
        {
            // With no session, or one whose PlayerWon is false, the screen shows defeat.
            bool won = GameSession.Instance != null && GameSession.Instance.PlayerWon;
            // Победа / Поражение по исходу игры
            resultText.text = won ? "Победа!" : "Поражение...";
        }

        if (returnBtn != null)
        {
            // Existing handlers are removed so a click only loads menuScene.
            returnBtn.onClick.RemoveAllListeners();
            returnBtn.onClick.AddListener(() =>
            {
                Debug.Log($"EndScene: загружаю сцену '{menuScene}'");
                SceneManager.LoadScene(menuScene);
            });
        }
    }
}
