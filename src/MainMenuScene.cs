/*
 * Lets the player pick a class and highlights the chosen button in gold. On start it writes the
 * class, level 1 and reset buffs to the session, then loads the first dungeon scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// Выбор класса: нажатием на Паладина или Мага выбираем персонажа,
/// кнопкой «Начать игру» стартуем уровень 1.
/// </summary>
public class MainMenuScene : MonoBehaviour
{
    [Header("Кнопки выбора персонажа")]
    [SerializeField] private Button swordsmanBtn;
    [SerializeField] private Button mageBtn;

    [Header("Кнопка старта")]
    [SerializeField] private Button startBtn;

    [Header("Первая сцена подземелья")]
    [SerializeField] private string firstDungeonScene = "Dungeon1";

    /// <summary>
    /// Swordsman is preselected, so starting without a click uses it.
    /// </summary>
    private CharacterClass selected = CharacterClass.Swordsman;

    private void Start()
    {
        // Adds a GameSession component when Instance is null, because StartGame writes to the
        // instance without a null check.
        if (GameSession.Instance == null)
            new GameObject("GameSession").AddComponent<GameSession>();

        // Страховочный поиск кнопки Мага по имени (если не назначена в Инспекторе)
        if (mageBtn == null)
        {
            // Falls back to the first button whose lowercase name contains "mage" or its Russian
            // form. The search is unsorted.
            foreach (var b in FindObjectsByType<Button>(FindObjectsSortMode.None))
            {
                string name = b.gameObject.name.ToLower();
                if (name.Contains("mage") || name.Contains("маг"))
                { mageBtn = b; break; }
            }
            if (mageBtn == null)
                Debug.LogError("MainMenuScene: mageBtn не найдена — назначь вручную в Инспекторе!");
        }

        swordsmanBtn?.onClick.AddListener(() => Select(CharacterClass.Swordsman));
        mageBtn?.onClick.AddListener(() => Select(CharacterClass.Mage));
        startBtn?.onClick.AddListener(StartGame);

        Highlight(selected);
    }

    private void Select(CharacterClass cls)
    {
        selected = cls;
        Highlight(cls);
    }

    private void Highlight(CharacterClass cls)
    {
        // The unselected button turns white. Each button needs an Image component.
        Color gold = new Color(0.7f, 0.55f, 0.1f);
        if (swordsmanBtn)
            swordsmanBtn.GetComponent<Image>().color = (cls == CharacterClass.Swordsman) ? gold : Color.white;
        if (mageBtn)
            mageBtn.GetComponent<Image>().color = (cls == CharacterClass.Mage) ? gold : Color.white;
    }

    private void StartGame()
    {
        // All session values are written before LoadScene is called.
        GameSession.Instance.SelectClass(selected);
        GameSession.Instance.SetLevel(1);
        GameSession.Instance.ResetBuffs();
        SceneManager.LoadScene(firstDungeonScene);
    }
}
