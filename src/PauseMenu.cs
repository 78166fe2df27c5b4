/*
 * Escape opens and closes a pause panel, and game time stops while it is open. The menu button
 * restores normal time before loading the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Пауза: Esc открывает/закрывает панель, кнопка «В меню» — выйти в главное меню.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    [SerializeField] private GameObject pausePanel;
    [SerializeField] private Button menuBtn;
    [SerializeField] private string mainMenuScene = "MainMenu";

    private bool isPaused;

    private void Start()
    {
        pausePanel?.SetActive(false);
        menuBtn?.onClick.AddListener(GoToMenu);
    }

    private void Update()
    {
        // Keyboard.current is null when no keyboard is connected.
        if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
            Toggle();
    }

    private void Toggle()
    {
        isPaused = !isPaused;
        pausePanel?.SetActive(isPaused);
        Time.timeScale = isPaused ? 0f : 1f;
    }

    private void GoToMenu()
    {
        // timeScale carries over between scenes, so it is reset here; otherwise the menu would
        // load frozen.
        Time.timeScale = 1f;
        isPaused = false;
        SceneManager.LoadScene(mainMenuScene);
    }
}
