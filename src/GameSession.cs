/*
 * Holds run-wide state that outlives scene loads: the chosen class, the current level, the win
 * flag and three buff flags, which LevelLoader, BuffHUD and ItemPickup read.
 */
using UnityEngine;

public class GameSession : MonoBehaviour
{
    public static GameSession Instance { get; private set; }
    public int CurrentLevel { get; private set; } = 1;
    public CharacterClass SelectedClass { get; private set; }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        // Защита от вложенных синглтонов которые создал этот же метод
        if (GetComponents<MonoBehaviour>().Length > 1)
        {
            // DontDestroyOnLoad keeps the whole GameObject, so when other behaviours share it, the
            // session moves itself onto a fresh object; that object's Awake runs during
            // AddComponent and becomes Instance.
            var obj = new GameObject("GameSession");
            obj.AddComponent<GameSession>();
            Destroy(this);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public bool PlayerWon { get; private set; }
    public bool BuffOddRestore   { get; private set; }
    public bool BuffBonusRoll    { get; private set; }
    public bool BuffExtendedCrit { get; private set; }

    public void SelectClass(CharacterClass c) => SelectedClass = c;
    public void SetLevel(int level)           => CurrentLevel = level;
    public void SetOutcome(bool won)          => PlayerWon = won;

    /// <summary>
    /// Unknown ids set no flag but are still logged.
    /// </summary>
    public void AcquireBuff(string buff)
    {
        if (buff == "odd_restore")   BuffOddRestore   = true;
        if (buff == "bonus_roll")    BuffBonusRoll    = true;
        if (buff == "extended_crit") BuffExtendedCrit = true;
        Debug.Log("Бафф получен: " + buff);
    }

    public void ResetBuffs()
    {
        BuffOddRestore = BuffBonusRoll = BuffExtendedCrit = false;
    }

    /// <summary>
    /// Level 2 gives Levels/dungeon2, a Resources path without an extension.
    /// </summary>
    public string LevelJsonPath() => $"Levels/dungeon{CurrentLevel}";
}
