using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Заставка (первая сцена): по кнопке пропуска или по окончании ролика —
/// переход к титрам.
/// </summary>
public class IntroScene : MonoBehaviour
{
    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] private Button skipButton;
    [SerializeField] private string nextScene = "Credits";

    private void Start()
    {
        // Кнопка «Скипнуть заставку» — переход к титрам
        if (skipButton)
            skipButton.onClick.AddListener(GoNext);

        if (videoPlayer != null)
            videoPlayer.loopPointReached += _ => GoNext();   // ролик закончился → дальше
        else
            GoNext();   // видео не привязано — сразу дальше
    }

    private void GoNext()
    {
        SceneManager.LoadScene(nextScene);
    }
}
