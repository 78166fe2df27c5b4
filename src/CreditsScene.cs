/*
 * Loads nextScene when the video reaches its end or the skip button is pressed, and loads it at
 * once when no VideoPlayer is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class CreditsScene : MonoBehaviour
{
    [SerializeField] private string nextScene = "MainMenu";
    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] private Button skipButton;

    void Start()
    {
        if (skipButton) skipButton.onClick.AddListener(GoNext);

        if (videoPlayer != null)
            videoPlayer.loopPointReached += _ => GoNext();
        else
            GoNext();
    }

    void GoNext() => SceneManager.LoadScene(nextScene);
}
