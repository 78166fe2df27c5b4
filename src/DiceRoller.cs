/*
 * Runs one hit check on a single full-screen card. Roll stores the difficulty, bonus, crit
 * threshold and callback, then shows the choose panel, whose dice buttons Start wires to the list
 * that Awake loads. Clicking a button calls PickDie, which draws a face from that die's pool,
 * decides hit or miss and switches the same card to the result panel. Update then counts down the
 * result timer and, when it ends, hides the card and passes the hit flag and the raw rolled value
 * to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Попытка сразу попасть в цель (без диалога).
/// Одна полноэкранная карта на всё время: в фазе выбора — кнопки кубиков;
/// после броска — результат на той же карте.
/// Кубики: Resources/Dice/dice.json.
/// </summary>
public class DiceRoller : MonoBehaviour
{
    // ===== сингл =====
    public static DiceRoller Instance { get; private set; }

    // ============================================================
    // ======================== КУБИКИ ============================
    // ============================================================

    [System.Serializable]
    private class DieData
    {
        /// <summary>
        /// dieName is the label shown on the button. The face is picked by a uniform index into
        /// pool, so a value listed twice is twice as likely.
        /// </summary>
        public string dieName;
        public int[] pool;
    }

    /// <summary>
    /// JsonUtility only parses a top-level object, so the file must be an object that holds a dice
    /// array.
    /// </summary>
    [System.Serializable]
    private class DiceList
    {
        public DieData[] dice;
    }

    [Header("Кнопки кубиков (по порядку как в dice.json)")]
    [SerializeField] private Button[] diceButtons;

    /// <summary>
    /// Never null after Awake. It stays empty when the file is missing or does not parse, and then
    /// Start hides every dice button.
    /// </summary>
    private DieData[] loadedDice;

    // ============================================================
    // ======================== РЕФЕРЕНСЫ ========================
    // ============================================================

    [Header("Панели")]
    [SerializeField] private GameObject cardPanel;
    [SerializeField] private GameObject choosePanel;   // показываем при выборе кубика
    [SerializeField] private GameObject resultPanel;   // показываем после броска

    [Header("Тексты — выбор")]
    [SerializeField] private TextMeshProUGUI diffChooseText;

    [Header("Тексты — результат")]
    [SerializeField] private TextMeshProUGUI rollNumberText;
    [SerializeField] private TextMeshProUGUI hitMissText;
    [SerializeField] private TextMeshProUGUI diffResultText;

    // ============================================================
    // ======================== СОСТОЯНИЕ ========================
    // ============================================================

    private int difficulty;
    private int rolledValue;
    private int rollBonus;     // бонус к значению броска
    private int critThreshold; // значение для КР.ПОПАДАНИЯ (по умолч. 20)
    private bool hit;
    private float resultTimer;
    private System.Action<bool, int> onComplete;

    // ============================================================
    // ======================= ЖИЗНЕННЫЙ ЦИКЛ ====================
    // ============================================================

    private void Awake()
    {
        // A second copy disables its own object and stops here, so Instance keeps pointing at the
        // first one.
        if (Instance != null && Instance != this) { gameObject.SetActive(false); return; }
        Instance = this;

        // Авто-поиск панелей, если поля не назначены в Инспекторе
        if (cardPanel == null)
            cardPanel = transform.Find("CardPanel")?.gameObject;
        if (choosePanel == null)
            choosePanel = cardPanel?.transform.Find("ChoosePanel")?.gameObject;
        if (resultPanel == null)
            resultPanel = cardPanel?.transform.Find("ResultPanel")?.gameObject;

        // The card stays hidden until Roll shows it.
        if (cardPanel != null) cardPanel.SetActive(false);

        // Resources.Load takes the path without the extension, so this finds the dice.json text
        // asset in a Dice folder under Resources.
        var jsonFile = Resources.Load<TextAsset>("Dice/dice");
        if (jsonFile != null)
        {
            var data = JsonUtility.FromJson<DiceList>(jsonFile.text);
            if (data != null) loadedDice = data.dice;
        }
        if (loadedDice == null) loadedDice = new DieData[0];
    }

    // ============================================================
    // ======================= ПУБЛИЧНЫЙ МЕТОД ===================
    // ============================================================

    // проверка попадания: бросок ≥ сложности; 1 — автоматический промах
    // критическое попадание — если значение ≥ 20
    public void Roll(int diff, System.Action<bool, int> callback)
    {
        // Defaults are no bonus and a crit on a raw 20 or more.
        Roll(diff, 0, 20, callback);
    }

    // с бонусом к броску и своим порогом критического попадания
    public void Roll(int diff, int bonus, int critThresh, System.Action<bool, int> callback)
    {
        // Страховка: при вызове на запечённой сцене ссылки часто не назначены — ищем сами
        if (!cardPanel)   cardPanel   = transform.Find("CardPanel")?.gameObject;
        if (!choosePanel) choosePanel = cardPanel?.transform.Find("ChoosePanel")?.gameObject;
        if (!resultPanel) resultPanel = cardPanel?.transform.Find("ResultPanel")?.gameObject;

        // PickDie and the two views read these fields later. A Roll made while a card is already
        // open replaces the pending check and its callback.
        difficulty   = diff;
        rollBonus    = bonus;
        critThreshold = critThresh;
        onComplete   = callback;
        ShowChooseState();
    }

    // ============================================================
    // ======================= ПРИВАТНЫЕ МЕТОДЫ ==================
    // ============================================================

    private void Start()
    {
        for (int i = 0; i < diceButtons.Length; i++)
        {
            int idx = i;
            if (i < loadedDice.Length)
            {
                diceButtons[i]?.onClick.AddListener(() => PickDie(idx));
                var txt = diceButtons[i]?.GetComponentInChildren<TextMeshProUGUI>();
                if (txt != null) txt.text = loadedDice[i].dieName;
            }
            else
            {
                diceButtons[i]?.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The index comes from the button order, so it stays inside loadedDice. The die's pool must
    /// hold at least one entry.
    /// </summary>
    private void PickDie(int dieIndex)
    {
        var die = loadedDice[dieIndex];
        rolledValue = die.pool[Random.Range(0, die.pool.Length)];

        // Crits look at the raw face; the bonus is used only in the plain comparison. With
        // difficulty 14, bonus 2 and threshold 20, a 12 gives 14 ≥ 14 and hits, and an 11 misses.
        // A 20 hits even against difficulty 25. A 1 always misses, even when the threshold is 1 or
        // lower.
        bool critMiss = rolledValue == 1;
        bool critHit  = rolledValue >= critThreshold;
        hit = !critMiss && (critHit || (rolledValue + rollBonus >= difficulty));
        // This is how many seconds the result stays on screen. It counts down on scaled time, so a
        // timeScale of 0 keeps the card open.
        resultTimer = 2.2f;

        Dungeon.Core.AudioManager.Instance?.PlayDice();
        ShowResultState(critMiss, critHit);

        // Подробный лог броска
        Debug.Log($"Кубик '{die.dieName}': {rolledValue} (+{rollBonus}) vs {difficulty} crit≥{critThreshold} → {(critMiss ? "КР.ПРОМАХ" : critHit ? "КР.ПОПАДАНИЕ" : hit ? "ПОПАДАНИЕ" : "ПРОМАХ")}");
    }

    private void Update()
    {
        // The countdown only runs while the result panel is active. ShowChooseState turns the
        // panel off for each new Roll.
        if (resultPanel == null || !resultPanel.activeSelf) return;

        resultTimer -= Time.deltaTime;
        if (resultTimer <= 0f)
        {
            if (cardPanel) cardPanel.SetActive(false);
            // Hiding the card leaves resultPanel.activeSelf true, so Update keeps reaching this
            // point. Clearing the callback first makes it fire only once, and a Roll started from
            // inside it keeps its new callback.
            var cb = onComplete; onComplete = null;
            cb?.Invoke(hit, rolledValue);
        }
    }

    private void ShowChooseState()
    {
        if (cardPanel)   cardPanel.SetActive(true);
        if (choosePanel) choosePanel.SetActive(true);
        if (resultPanel) resultPanel.SetActive(false);
        // Only the difficulty is shown while choosing, not the bonus.
        if (diffChooseText) diffChooseText.text = difficulty.ToString();
    }

    private void ShowResultState(bool critMiss = false, bool critHit = false)
    {
        if (choosePanel) choosePanel.SetActive(false);
        if (resultPanel) resultPanel.SetActive(true);

        // The colour and label follow the same priority as the hit rule: critical miss first, then
        // critical hit, then a plain hit or miss.
        Color col;
        string label;
        if (critMiss)
        {
            col   = new Color(1.0f, 0.1f, 0.1f);
            label = "КРИТИЧЕСКИЙ ПРОМАХ!";
        }
        else if (critHit)
        {
            col   = new Color(1.0f, 0.85f, 0.1f);
            label = "КРИТИЧЕСКОЕ ПОПАДАНИЕ!";
        }
        else
        {
            col   = hit ? new Color(0.3f, 1f, 0.4f) : new Color(1f, 0.35f, 0.35f);
            label = hit ? "ПОПАДАНИЕ!" : "ПРОМАХ";
        }

        if (rollNumberText)
        {
            // This shows the raw face without the bonus, the same value that goes to the callback.
            rollNumberText.text  = rolledValue.ToString();
            rollNumberText.color = col;
        }
        if (hitMissText)
        {
            hitMissText.text  = label;
            hitMissText.color = col;
        }
        if (diffResultText) diffResultText.text = difficulty.ToString();
    }
}
