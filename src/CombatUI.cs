/*
 * Mirrors player and combat state onto the HUD by polling in Update every frame. HP is always
 * shown; AP, the turn label and button states are shown only during GameState.Combat. Equipment,
 * quick-potion and ring slots are tinted white when filled and dark when empty. The attack, move
 * and end-turn buttons forward clicks to CombatManager, which owns the selected action and whose
 * turn it is; this class only reads that state back to enable the buttons and highlight the chosen
 * action. ShowCombatSplash flashes the splash object for half a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Dungeon.Game;

public class CombatUI : MonoBehaviour
{
    [Header("Статы игрока")]
    [SerializeField] private TextMeshProUGUI hpText;
    [SerializeField] private TextMeshProUGUI apText;
    [SerializeField] private TextMeshProUGUI turnText;

    [Header("Слот оружия")]
    [SerializeField] private GameObject slot;

    [Header("Кольца (справа сверху вниз)")]
    [SerializeField] private GameObject[] ringSlots = new GameObject[10];

    [Header("Быстрые зелья (3 слота)")]
    [SerializeField] private GameObject poisonSlot0;
    [SerializeField] private GameObject poisonSlot1;
    [SerializeField] private GameObject poisonSlot2;

    [Header("Боевые кнопки")]
    [SerializeField] private GameObject combatBlock;
    [SerializeField] private Button attackBtn;
    [SerializeField] private Button moveBtn;
    [SerializeField] private Button endTurnBtn;

    [Header("Заставка 'В БОЙ!'")]
    [SerializeField] private GameObject splashObj;

    static readonly Color SlotEmpty = new Color(0.13f, 0.13f, 0.16f, 1f);
    static readonly Color BtnNormal = new Color(0.55f, 0.55f, 0.6f, 1f);
    static readonly Color BtnActive = new Color(0.7f, 0.55f, 0.1f, 1f);

    void Start()
    {
        attackBtn?.onClick.AddListener(() => CombatManager.Instance?.SelectAction(CombatAction.Attack));
        moveBtn?.onClick.AddListener(() =>  CombatManager.Instance?.SelectAction(CombatAction.Move));
        endTurnBtn?.onClick.AddListener(() => CombatManager.Instance?.EndPlayerTurn());

        // Цвет неактивных кнопок — чуть светлее фона
        FixDisabledColor(attackBtn);
        FixDisabledColor(moveBtn);
        FixDisabledColor(endTurnBtn);
    }

    /// <summary>
    /// ColorBlock is a struct, so it is copied, changed and assigned back; editing btn.colors in
    /// place would not reach the button.
    /// </summary>
    void FixDisabledColor(Button btn)
    {
        if (btn == null) return;
        var cb = btn.colors;
        cb.disabledColor = new Color(0.12f, 0.12f, 0.15f, 1f);
        btn.colors = cb;
    }

    public void ShowCombatSplash() => StartCoroutine(SplashCo());

    /// <summary>
    /// The splash stays up for 0.5 seconds of scaled time, since WaitForSeconds follows
    /// Time.timeScale.
    /// </summary>
    IEnumerator SplashCo()
    {
        if (splashObj) splashObj.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        if (splashObj) splashObj.SetActive(false);
    }

    void Update()
    {
        if (Player.Instance == null) return;

        bool inCombat = GameManager.Instance != null &&
                        GameManager.Instance.CurrentState == GameState.Combat;

        bool myTurn = CombatManager.Instance != null &&
                      CombatManager.Instance.IsPlayerTurn;

        combatBlock?.SetActive(inCombat);

        if (hpText) hpText.text = $"HP {Player.Instance.CurrentHp}/{Player.Instance.MaxHp}";
        if (apText) apText.text = inCombat ? $"AP {Player.Instance.CurrentAP}/{Player.Instance.MaxAP}" : "";

        // Outside combat the turn label and button states are not touched, so they keep whatever
        // the last combat frame set, while combatBlock is hidden.
        if (inCombat)
        {
            if (turnText)
            {
                turnText.text  = myTurn ? "ВАШ ХОД" : "ХОД ВРАГОВ";
                turnText.color = myTurn ? new Color(0.4f, 1f, 0.5f) : new Color(1f, 0.4f, 0.4f);
            }

            if (attackBtn)  attackBtn.interactable  = myTurn;
            if (moveBtn)    moveBtn.interactable    = myTurn;
            if (endTurnBtn) endTurnBtn.interactable = myTurn;

            // With no CombatManager the action counts as None, and both buttons show the normal
            // colour.
            var action = CombatManager.Instance?.SelectedAction ?? CombatAction.None;
            Highlight(attackBtn, action == CombatAction.Attack);
            Highlight(moveBtn,   action == CombatAction.Move);
        }

        RefreshEquip();
        RefreshPotions();
        RefreshRings();
    }

    void RefreshEquip()
    {
        if (slot == null) return;
        var img = slot.GetComponent<Image>();
        if (img == null) return;

        img.color = Player.Instance.MeleeSlot != null ? Color.white : SlotEmpty;
    }

    void RefreshPotions()
    {
        // Expects QuickPotions to hold at least three entries, one per potion slot.
        RefreshSlot(poisonSlot0, Player.Instance.QuickPotions[0]);
        RefreshSlot(poisonSlot1, Player.Instance.QuickPotions[1]);
        RefreshSlot(poisonSlot2, Player.Instance.QuickPotions[2]);
    }

    void RefreshRings()
    {
        for (int i = 0; i < ringSlots.Length; i++)
        {
            // If the player has fewer ring slots than the HUD, for example 8, UI slots 8 and 9
            // receive null and show as empty.
            var item = i < Player.Instance.RingSlots.Length
                ? Player.Instance.RingSlots[i]
                : null;
            RefreshSlot(ringSlots[i], item);
        }
    }

    void RefreshSlot(GameObject go, Item item)
    {
        if (go == null) return;
        var img = go.GetComponent<Image>();
        if (img == null) return;
        // White leaves the slot's sprite untinted; SlotEmpty darkens it to mark the slot as free.
        img.color = item != null ? Color.white : SlotEmpty;
    }

    void Highlight(Button btn, bool on)
    {
        if (btn == null) return;
        var img = btn.GetComponent<Image>();
        img.color = on ? BtnActive : BtnNormal;
    }
}
